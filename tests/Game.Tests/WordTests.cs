using System;
using System.Collections.Generic;
using UnityEngine;
using WeeklyHunt;
using Xunit;

/// <summary>
/// The daily word and the weekly hunt, then the rules they rest on: the offline word list,
/// letters past the word's end, a week's tokens past its target and a reward collected once.
/// </summary>
public class WordTests : StartTest
{
    static LetterPickupManager Letters { get { return LetterPickupManager.Instance; } }

    static int Coins()
    {
        return Setting("Currency_Coins");
    }

    /// <summary>
    /// Runs on, kept invincible and on the ground, swiping into the lane of each letter or token
    /// placed ahead.
    /// </summary>
    void CollectUntil(Func<bool> pDone)
    {
        List<PickupBase> lPlaced = Field<List<PickupBase>>(PlaceholderPickupMgr.Instance, "m_Spawned");
        Until(() =>
        {
            if (!PickupManager.Instance.Invincibility)
            {
                GameObject lShield = new GameObject("Pickup_Invincibility");
                lShield.tag = "Pickup_Invincibility";
                lShield.transform.position = Runner.transform.position + new Vector3(0f, 0.75f, 1f);
                lShield.AddComponent<PickupBase>();
            }
            // Kept on the ground, where letters and tokens lie
            if (PickupManager.Instance.Trollcopter)
            {
                PickupManager.Instance.EndPickup(ePickups.Trollcopter);
            }
            PickupBase lNext = lPlaced.Find(p => p != null && p.gameObject.activeSelf && p.transform.position.z > Runner.transform.position.z);
            float lAside = lNext == null ? 0f : lNext.transform.position.x - Runner.transform.position.x;
            if (Mathf.Abs(lAside) > 1f)
            {
                Run(lAside > 0f ? "swipe right" : "swipe left");
            }
            return pDone();
        }, 30 * 120);
    }

    /// <summary>
    /// Runs into the next obstacle ahead, lets save me time out and moves through the end pages
    /// until the given one shows.
    /// </summary>
    void EndRunAt(UIScreen pPage)
    {
        Until(() =>
        {
            float lZ = Runner.transform.position.z;
            Collider lNext = null;
            foreach (Collider lCollider in UnityEngine.Object.FindObjectsOfType<Collider>())
            {
                int lLayer = lCollider.gameObject.layer;
                if ((lLayer == (int)GameController.GameLayers.Obstacle || lLayer == (int)GameController.GameLayers.ObstacleTrigger)
                    && lCollider.enabled && lCollider.bounds.max.z > lZ && (lNext == null || lCollider.bounds.min.z < lNext.bounds.min.z))
                {
                    lNext = lCollider;
                }
            }
            float lAside = lNext == null ? 0f : lNext.bounds.center.x - Runner.transform.position.x;
            if (Mathf.Abs(lAside) > 1.5f)
            {
                Run(lAside > 0f ? "swipe right" : "swipe left");
            }
            return UIScreen.TopScreen == UISingletonScreen<SaveMeScreen>.Instance;
        }, 30 * 60);
        Run("wait 1.2", "press GemTutorial.HideMenu", "wait 5");
        Until(() =>
        {
            if (UIScreen.TopScreen == UISingletonScreen<GoalsEndScreen>.Instance)
            {
                Run("press GoalsEndScreen.Next", "wait 1");
            }
            if (UIScreen.TopScreen == UISingletonScreen<SpeedLevelUpgradePopup>.Instance)
            {
                Run("press SpeedLevelUpgradePopup.Close");
            }
            return UIScreen.TopScreen == pPage;
        }, 600);
    }

    [Fact]
    public void TheOfflineWordsLettersAreSavedAndTheFullWordUnlocksTheBoss()
    {
        Boot();
        // No server: the word is the next one of the config's offline list
        Assert.Equal("MAGIC", Letters.CurrentWord);
        Assert.Contains("[DailyWord] Word Loaded Word:MAGIC", m_Out.ToString());
        StartRun();
        CollectUntil(() => Letters.Progress == 2);

        Restart();
        Assert.Equal("MAGIC", Letters.CurrentWord);
        Assert.Equal(2, Letters.Progress);
        Assert.False(Scylla.Instance.IsUnlocked());
        StartRun();
        CollectUntil(() => Letters.TodayComplete);
        Assert.True(Scylla.Instance.IsUnlocked());
        Assert.Equal(ThemeSelectState.Mode.BossUnlocked, ThemeSelectState.GetPendingMode());

        Restart();
        Assert.True(Letters.TodayComplete);
        Assert.True(Scylla.Instance.IsUnlocked());
    }

    [Fact]
    public void HuntTokensRaiseTheWeeksProgressAndTheCompleteWeeksRewardIsCollected()
    {
        Boot();
        Game.tutorialComplete = true;
        Hunt lHunt = WeeklyHuntMgr.Instance.ActiveHunt;
        Assert.Equal("Hunt1", lHunt.Name);
        HuntWeek lWeek = lHunt.GetActiveWeek();
        Assert.Same(lHunt.GetWeek(0), lWeek);
        // A week of runs nearly done: one token short of the target
        lWeek.Progress = 34;
        StartRun();
        Assert.Contains("HuntTokens: 34/35", Screen());
        CollectUntil(() => lWeek.IsComplete);
        Assert.Contains("HuntTokens: 35/35", Screen());
        EndRunAt(UISingletonScreen<HuntEndFlowPage>.Instance);
        Run("wait 0.5");
        int lCoins = Coins();
        Assert.Contains("Progress: 35/35", Screen());
        Run("press HuntWeekTile 1/Active/Collect", "wait 0.5");
        Assert.Contains("screens: HuntEndFlowPage > MysteryBoxRewardsPage", Screen());
        Assert.Contains("m_PrizeLabel: 2,500 coins", Screen());
        Run("press MysteryBoxRewardsPage.CollectCallback", "wait 0.5");
        Assert.Equal(lCoins + 2500, Coins());
        Assert.True(lWeek.RewardCollected);
        // The tile shows it collected, and pressing its Collect again pays nothing
        HuntWeekSubTile lTile = GameObject.Find("HuntWeekTile 1").transform.Find("Active").GetComponent<HuntWeekSubTile>();
        Assert.True(lTile.m_CompleteSprite.gameObject.activeSelf);
        Assert.False(lTile.m_CollectButton.gameObject.activeSelf);
        Run("press HuntWeekTile 1/Active/Collect", "wait 0.5");
        Assert.DoesNotContain("MysteryBoxRewardsPage", Screen());
        Assert.Equal(lCoins + 2500, Coins());
        // Collected once: the page lets the player go on and is not needed at the next run's end
        Assert.True(Field<GameObject>(HuntEndFlowPage.Instance, "m_ContinueButtonRoot").activeSelf);
        Assert.False(HuntEndFlowPage.Instance.NeedToShow());
        Run("press HuntEndFlowPage.Next", "wait 1");
        Assert.Contains("screens: MainMenuScreen", Screen());

        Restart();
        lWeek = WeeklyHuntMgr.Instance.FindActiveHuntWeek();
        Assert.Equal(35, lWeek.Progress);
        Assert.True(lWeek.RewardCollected);
        Assert.False(HuntEndFlowPage.Instance.NeedToShow());
        Assert.Equal(lCoins + 2500, Coins());
    }

    [Fact]
    public void TheOfflineListWrapsLettersStopAtTheWordsEndAndANewWordStartsAfresh()
    {
        Boot();
        Assert.Equal(1, Setting("DailyWord.FallbackWordId"));
        for (int i = 0; i < 6; i++)
        {
            Run("press LetterPickupManager.LetterCollected");
        }
        Assert.Equal(5, Letters.Progress);
        Assert.Contains("[DailyWord] Already collected all letters for todays word. Progress: 5 Word: MAGIC", m_Out.ToString());
        User.Instance.SetSettingCloud("BossUnlocked", true);

        // A later day: the stored word has expired, and the last offline word was the list's end
        User.Instance.SetSettingCloud("DailyWord.FallbackWordId", 4);
        User.Instance.SetSettingCloud("DailyWord.Current.ExpiryDateUTC", EvneDor.FuzzNetTime.DateTimeToEpoch(DateTime.UtcNow.AddMinutes(-1)));
        Restart();
        Assert.Equal("TROLL", Letters.CurrentWord);
        Assert.Equal(0, Setting("DailyWord.FallbackWordId"));
        Assert.Equal(0, Letters.Progress);
        Assert.True(Letters.WordActive);
        bool lBossUnlocked;
        User.Instance.GetSetting("BossUnlocked", out lBossUnlocked);
        Assert.False(lBossUnlocked);
    }

    [Fact]
    public void TokensPastTheWeeksTargetAreIgnoredAndTheWeekIsSavedAtTheMenu()
    {
        Boot();
        HuntWeek lWeek = WeeklyHuntMgr.Instance.FindActiveHuntWeek();
        int lCounted = 0;
        WeeklyHuntMgr.Instance.OnTokenPickup += () => lCounted++;
        for (int i = 0; i < 36; i++)
        {
            PickupManager.Instance.OnPickup(null, PickupManager.kPickup_HuntToken, false);
        }
        Assert.Equal(35, lWeek.Progress);
        Assert.Equal(35, lCounted);
        // A complete week places no more tokens; letters still come
        Assert.True(WeeklyHuntMgr.Instance.BlockPickupPlacement(ePickups.HuntToken));
        Assert.False(WeeklyHuntMgr.Instance.BlockPickupPlacement(ePickups.LetterPickup));
        Assert.True(HuntEndFlowPage.Instance.NeedToShow());

        Run("wait 0.5");
        Restart();
        lWeek = WeeklyHuntMgr.Instance.FindActiveHuntWeek();
        Assert.Equal(35, lWeek.Progress);
        Assert.False(lWeek.RewardCollected);
        Assert.True(HuntEndFlowPage.Instance.NeedToShow());
    }
}

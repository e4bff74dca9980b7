// The race scene's daily word and weekly hunt: the hunt's week tiles, its pages and HUD counter.
using UnityEngine;
using WeeklyHunt;

public static partial class Scenes
{
    static void BuildWord(GameController pGame, UI pUI)
    {
        Transform lUI = pUI.transform;
        Load(s_Roots.Find(r => r.GetComponent<WeeklyHuntMgr>() != null).GetComponent<WeeklyHuntMgr>(), "Scene/WeeklyHuntMgr");

        // The boss unlock page spells out the completed word
        DailyWordDisplay lWord = Part<DailyWordDisplay>(lUI.Find("BossUnlockEndScreen"), "Word");
        Set(lWord, "m_Label", Part<UILabel>(lWord.transform, "DailyWord"));
        Set(lUI.Find("BossUnlockEndScreen").GetComponent<BossUnlockEndScreen>(), "m_WordDisplay", lWord);

        HuntWeekTile lTile = HuntWeekTilePrefab();
        Set(lUI.Find("HuntEndFlowPage").GetComponent<HuntEndFlowPage>(), "m_HuntTilePrefab", lTile);
        Set(Child<HuntMainMenuPage>(lUI), "m_HuntTilePrefab", lTile);
        HuntStartedMessage lStarted = Child<HuntStartedMessage>(lUI);
        Set(lStarted, "m_HuntWeekTilePrefab", lTile);
        Set(lStarted, "m_HeadlineLabel", Part<UILabel>(lStarted.transform, "Headline"));

        // The run's token counter, shown while a week is on
        WeeklyHuntHud lHud = Part<WeeklyHuntHud>(lUI.Find("HUDEndlessPage"), "HuntHud");
        GameObject lRoot = Part<UIWidget>(lHud.transform, "Counter").gameObject;
        Set(lHud, "m_Root", lRoot);
        Set(lHud, "m_CounterLabel", Part<UILabel>(lRoot.transform, "HuntTokens"));
    }

    /// <summary>
    /// A week tile prefab: one layout for a past, the current and a coming week.
    /// </summary>
    static HuntWeekTile HuntWeekTilePrefab()
    {
        HuntWeekTile lTile = Resources.Load<HuntWeekTile>("Scene/HuntWeekTile");
        foreach (string lRoot in new string[] { "Previous", "Active", "Pending" })
        {
            HuntWeekSubTile lSub = Part<HuntWeekSubTile>(lTile.transform, lRoot);
            lSub.m_Title = Part<UILabel>(lSub.transform, "Title");
            lSub.m_RewardName = Part<UILabel>(lSub.transform, "Reward");
            lSub.m_ProgressLabels = new UILabel[] { Part<UILabel>(lSub.transform, "Progress") };
            lSub.m_ProgressBar = Part<ClippedProgressBar>(lSub.transform, "ProgressBar");
            lSub.m_CollectButton = Part<UIButton>(lSub.transform, "Collect");
            lSub.m_PendingTarget = Part<UILabel>(lSub.transform, "Target");
            // Only the current week counts down
            lSub.m_TimeLeft = lRoot == "Active" ? TimeLeft(lSub.transform) : null;
            Set(lTile, "m_Root" + lRoot, lSub);
        }
        return lTile;
    }

    /// <summary>
    /// The week's countdown: one label for days, a counter and its text for the last day.
    /// </summary>
    static TimeLeftFixedWidthUI TimeLeft(Transform pParent)
    {
        TimeLeftFixedWidthUI lTimeLeft = Part<TimeLeftFixedWidthUI>(pParent, "TimeLeft");
        Set(lTimeLeft, "m_FullLabel", Part<UILabel>(lTimeLeft.transform, "Days"));
        Set(lTimeLeft, "m_splitCounter", Part<UILabel>(lTimeLeft.transform, "Counter"));
        Set(lTimeLeft, "m_SplitText", Part<UILabel>(lTimeLeft.transform, "Text"));
        return lTimeLeft;
    }
}

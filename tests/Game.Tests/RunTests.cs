/*
 * Drives whole runs with the text commands (wait, swipe, pause, press, key) that StartTest hands
 * to Commands. It then checks the runner, PickupManager, the HUD through the screen command's
 * text, and saved settings. Pickups are laid straight into the runner's path rather than waited
 * for on the track. The order of state changes is recorded through OnDidBeginState. A few rules
 * the UI cannot reach are checked through reflection or by calling GameController and Stats
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Pause and back button, a run, pickups and power-ups, death, save me and the end of
/// a run; then the rules they rest on: the game's state changes, pausing outside a run, and stats
/// saved only after a load.
/// </summary>
public class RunTests : StartTest
{
    /// <summary>
    /// A pickup as the track lays one: its tag names it, in the runner's lane just ahead.
    /// </summary>
    static void LayPickup(string pTag)
    {
        // Naming and tagging the object alike keeps the pickup kind readable in the screen dump.
        // Placed 0.75 up and 1 ahead, it sits in the runner's path, so the next frames of running
        // collect it. Callers allow 0.3 s for that.
        GameObject lPickup = new GameObject(pTag);
        lPickup.tag = pTag;
        lPickup.transform.position = Runner.transform.position + new Vector3(0f, 0.75f, 1f);
        lPickup.AddComponent<PickupBase>();
    }

    static List<ePickups> Bars()
    {
        List<ePickups> lBars = new List<ePickups>();
        // Reads the HUD's left grid in child order and skips inactive bars. The list therefore
        // holds the running pickups in the order their bars sit, and it is empty when no bar
        // shows.
        foreach (Transform lBar in UISingletonScreen<HUDEndlessPage>.Instance.m_leftGrid.transform)
        {
            if (lBar.gameObject.activeSelf)
            {
                lBars.Add(lBar.GetComponent<PickupBar>().Pickup);
            }
        }
        return lBars;
    }

    [Fact]
    public void RunFollowsTheSpeedCurveAndSwipesSteer()
    {
        Boot();
        StartRun();
        Run("wait 2");
        Assert.Equal(MiderelController.eState.Endless, Runner.MiderelState);
        // After 2 s the runner moves at the track's target speed, equal to one decimal place, and
        // at this point of the speed curve that target lies between 15 and 15.2.
        Assert.Equal(Game.endlessTrackController.GetMiderelTargetVelocity(), Runner.CurrentVelocity, 1);
        Assert.InRange(Runner.CurrentVelocity, 15f, 15.2f);
        float lZ = Runner.transform.position.z;
        // The runner's z must already be past the start of the current track node.
        Assert.True(Game.endlessTrackController.currentNode.trackInstance.transform.position.z <= lZ);

        // One lane is 2.5 wide. A left swipe from the centre lands at -2.5, and two right swipes
        // cross the centre to +2.5, each move finished within its wait.
        Run("swipe left", "wait 0.3");
        Assert.Equal(-2.5f, Runner.transform.position.x, 3);
        Run("swipe right", "swipe right", "wait 0.4");
        Assert.Equal(2.5f, Runner.transform.position.x, 3);
        // A jump lifts the runner above 1 within 0.2 s. After 0.8 s more it has landed, and the
        // down swipe starts a slide that keeps it on the ground with the collider cut to 0.8 high.
        Run("swipe up", "wait 0.2");
        Assert.True(Runner.transform.position.y > 1f);
        Run("wait 0.8", "swipe down");
        Assert.Equal(0f, Runner.transform.position.y);
        Assert.Equal(0.8f, Runner.GetComponent<BoxCollider>().size.y, 3);

        // The waits since lZ add up to 1.7 s, which at about 15 per second is roughly 25,
        // comfortably over the 15 asserted.
        Assert.True(Runner.transform.position.z > lZ + 15f);
        string lScreen = Screen();
        // The distance label shows Runner.Distance floored, and the score label starts with a
        // nonzero digit.
        Assert.Contains("ManagedLabel HUDDistance: " + Mathf.FloorToInt(Runner.Distance), lScreen);
        Assert.Matches("ManagedLabel HUDScore: [1-9]", lScreen);
    }

    [Fact]
    public void PauseFreezesTheRunAndTheBackButtonPausesAndResumes()
    {
        Boot();
        StartRun();
        Run("wait 2");
        // This value is set just before pausing, so reading it back from the saved settings shows
        // that pausing wrote the stats.
        Game.stats.endlessDistanceSinceTutorial = 12.5f;
        Run("pause");
        float lZ = Runner.transform.position.z;
        float lSaved;
        User.Instance.GetSetting("EndlessDistanceSinceTutorial", out lSaved);
        Assert.Equal(12.5f, lSaved);
        // The resume command alone does not lift this pause: the runner has not moved and the
        // pause menu is still on screen. Only the menu's own resume button restarts the run.
        Run("wait 1", "resume", "wait 1");
        Assert.Equal(lZ, Runner.transform.position.z);
        Assert.Contains("HUDInternal > PauseMenu", Screen());

        Run("press PauseMenu.Callback_Resume", "wait 0.5");
        Assert.True(Runner.transform.position.z > lZ + 5f);
        // Back opens the pause menu over the HUD, and a second back closes it. The run then covers
        // more than 5 in the last 0.5 s.
        Run("key Escape");
        Assert.Same(UISingletonScreen<PauseMenu>.Instance, UIScreen.TopScreen);
        lZ = Runner.transform.position.z;
        Run("wait 0.5", "key Escape", "wait 0.5");
        Assert.Same(UISingletonScreen<HUDEndlessPage>.Instance, UIScreen.TopScreen);
        Assert.True(Runner.transform.position.z > lZ + 5f);
    }

    [Fact]
    public void CoinsAndPowerupsStartShowABarAndExpire()
    {
        Boot();
        StartRun();
        // By 4.5 s the track's own coins have counted up to 5.
        Run("wait 4.5");
        Assert.Contains("ManagedLabel HUDCoins: 5", Screen());

        // Each pickup gets 0.3 s to be collected before the next is laid, so the bars appear in
        // this order, which the list below expects.
        foreach (string lTag in new string[] { "Pickup_Trollcopter", "Pickup_Magnet", "Pickup_DoubleJump", "Pickup_ScoreMultiplier", "Pickup_CoinMultiplier", "Pickup_Invincibility" })
        {
            LayPickup(lTag);
            Run("wait 0.3");
        }
        PickupManager lPickups = PickupManager.Instance;
        Assert.True(lPickups.Trollcopter && lPickups.Magnet && lPickups.DoubleJump && lPickups.ScoreMultipler && lPickups.CoinMultipler && lPickups.Invincibility);
        Assert.Equal(new List<ePickups> { ePickups.Trollcopter, ePickups.Magnet, ePickups.DoubleJump, ePickups.ScoreMultiplier, ePickups.CoinMultiplier, ePickups.Invincibility }, Bars());
        // The score multiplier pickup takes the multiplier from 1 to 2.
        Assert.Equal(2, Runner.CurrentScoreMultiplier);

        // The magnet pulls in a coin a lane over, out of the runner's own reach
        GameObject lCoin = (GameObject)UnityEngine.Object.Instantiate(ResourceMan.ResMan.Instance.LoadObjectWithContext<GameObject>(new ResourceMan.Context("Core"), "Prefabs/Models/Pickups/Coin.prefab"),
            Runner.transform.position + new Vector3(Runner.LaneWidth, 0f, 3f), Quaternion.identity);
        // The count is taken first, so the rise can only come from this coin, which goes inactive
        // once pulled in.
        int lCoins = UISingletonScreen<HUDEndlessPage>.Instance.Coins;
        Run("wait 0.3");
        Assert.True(!lCoin.activeSelf && UISingletonScreen<HUDEndlessPage>.Instance.Coins > lCoins);
        Run("wait 2");
        // With the trollcopter running for 2 s, the runner flies at m_SkyCoins_Height.
        Assert.Equal(Runner.m_SkyCoins_Height, Runner.transform.position.y, 3);

        // Kept in the air (out of reach of the track's own pickups) until the others expire
        Until(() =>
        {
            // Laying a new trollcopter whenever the last one has ended keeps the runner up. The
            // lambda returns true once all five other pickups have expired, and Until allows 600
            // frames for it.
            if (!lPickups.Trollcopter)
            {
                LayPickup("Pickup_Trollcopter");
            }
            return !(lPickups.Magnet || lPickups.DoubleJump || lPickups.ScoreMultipler || lPickups.CoinMultipler || lPickups.Invincibility);
        }, 600);
        // After 1.5 s more the run is still on, only trollcopter bars remain, and the multiplier
        // is back at 1 since its pickup ended.
        Run("wait 1.5");
        Assert.Equal(GameController.State.Endless, Game.state);
        Assert.All(Bars(), b => Assert.Equal(ePickups.Trollcopter, b));
        Assert.Equal(1, Runner.CurrentScoreMultiplier);
    }

    [Fact]
    public void BoostsFillTheGaugeAndCraftedPickupsAreUsedFromTheHud()
    {
        Boot();
        // Tutorial and boost counts are written before start, so the crafting HUD of this run
        // offers two start boosts, one score boost and one crafted magnet.
        Game.tutorialComplete = true;
        User.Instance.SetSettingCloud("Boost_BoostStart", 2);
        User.Instance.SetSettingCloud("Boost_BoostScore", 1);
        User.Instance.SetSettingCloud("CraftedPickup_StartMagnet1", 1);
        Run("press MainMenuScreen.Callback_StartGame");
        Until(() => UISingletonScreen<HUDEndlessPage>.Instance.m_CraftingHud.IsVisible, 600);

        // The first tile is the start boost: pressed in the intro, it waits for the run
        Run("press BoostStart (MiderelCraftablePickup)/m_LayoutAvailable");
        // Pressed during the intro, the boost is held: the state stays Intro, and BoostStart is
        // only enabled once Endless is reached and 0.1 s has passed.
        Assert.Equal(GameController.State.Intro, Game.state);
        Assert.False(PickupManager.Instance.IsPickupEnabled(ePickups.BoostStart));
        Until(() => Game.state == GameController.State.Endless, 300);
        Run("wait 0.1");
        Assert.True(PickupManager.Instance.IsPickupEnabled(ePickups.BoostStart));
        Transform lGauge = UI.Instance.GetPanel("BoostStartGauge").transform;
        // After one use the gauge lights Start1 but not Start2.
        Assert.True(lGauge.gameObject.activeSelf && lGauge.Find("Start1").gameObject.activeSelf);
        Assert.False(lGauge.Find("Start2").gameObject.activeSelf);

        Run("press BoostScore (MiderelCraftablePickup)/m_LayoutAvailable");
        Assert.True(lGauge.Find("Score1").gameObject.activeSelf);
        // The score boost lifts the multiplier to 3 and spends the only one owned, leaving the
        // setting at 0.
        Assert.Equal(3, Runner.CurrentScoreMultiplier);
        Assert.Equal(0, Setting("Boost_BoostScore"));
        // Past its uses, a tap on the tile changes nothing
        Run("press BoostScore (MiderelCraftablePickup)");
        Assert.Equal(0, Setting("Boost_BoostScore"));
        Assert.False(lGauge.Find("Score2").gameObject.activeSelf);
        // With no uses left, the tile shows its m_LayoutUnavailable layout.
        Assert.True(GameObject.Find("BoostScore (MiderelCraftablePickup)").transform.Find("m_LayoutUnavailable").gameObject.activeSelf);
        Run("press StartMagnet1 (MiderelCraftablePickup)/m_LayoutAvailable");
        Assert.True(PickupManager.Instance.Magnet);
        Assert.Contains(ePickups.Magnet, Bars());

        // BoostStart began at 2 and one was spent, leaving 1. The single crafted magnet is gone as
        // well.
        Assert.Equal(1, Setting("Boost_BoostStart"));
        Assert.Equal(0, Setting("CraftedPickup_StartMagnet1"));
        // The flight ends at the pickups placed for it, one a lane (a lane may stay empty): steered
        // to one, the runner collects it
        PickupBase lPlaced = null;
        // Waits up to 150 frames for the first PickupBase under BoostPickupController. lPlaced is
        // assigned inside the lambda, so the same poll both detects it and keeps it.
        Until(() => (lPlaced = BoostPickupController.Instance.GetComponentInChildren<PickupBase>()) != null, 150);
        // Steers by the x difference with a margin of 1. For example, a pickup 2.5 to the left
        // gives -2.5, which is under -1, so one left swipe. Within ±1 the pickup is already in the
        // runner's lane, and "wait 0" keeps the lane.
        float lSide = lPlaced.transform.position.x - Runner.transform.position.x;
        Run(lSide < -1f ? "swipe left" : lSide > 1f ? "swipe right" : "wait 0");
        // Once collected, the pickup goes inactive. The crafting HUD is hidden by then, and the
        // gauge then hides with BoostStart switched off.
        Until(() => !lPlaced.gameObject.activeSelf, 150);
        Assert.False(UISingletonScreen<HUDEndlessPage>.Instance.m_CraftingHud.IsVisible);
        Until(() => !lGauge.gameObject.activeSelf, 150);
        Assert.False(PickupManager.Instance.IsPickupEnabled(ePickups.BoostStart));
    }

    [Fact]
    public void ThePauseMenusExitLeavesTheRunForTheMainMenuAndANewRunPlays()
    {
        Boot();
        List<GameController.State> lStates = new List<GameController.State>();
        StartRun();
        // The handler is added only after the run has started, so the list holds just the states
        // that the exit causes.
        Game.OnDidBeginState += (pOld, pNew) => lStates.Add(pNew);
        Run("wait 2", "pause", "resume", "press PauseMenu/Exit", "wait 0.5");
        // Exit passes through ExitGame to MainMenu. The main menu is then the only screen and the
        // time scale is 1 again.
        Assert.Equal(new List<GameController.State> { GameController.State.ExitGame, GameController.State.MainMenu }, lStates);
        Assert.Same(UISingletonScreen<MainMenuScreen>.Instance, Assert.Single(UIScreen.Stack));
        Assert.Equal(1f, Time.timeScale);

        // A second run after an exit must start and move normally, more than 5 in 1 s.
        StartRun();
        float lZ = Runner.transform.position.z;
        Run("wait 1");
        Assert.True(Runner.transform.position.z > lZ + 5f);
    }

    [Fact]
    public void BackKeepsTheMainMenuCancelsTheGemOfferAndLeavesTheOutfitScreenAsHome()
    {
        Boot();
        // Back on the main menu does not pop it: it stays the only screen.
        Run("key Escape");
        Assert.Same(UISingletonScreen<MainMenuScreen>.Instance, Assert.Single(UIScreen.Stack));

        // An outfit bought and then left by back is equipped and saved; the screen shows one preview again
        User.Instance.SetSettingCloud("Currency_Coins", 6000);
        // 6000 coins cover the outfit. The setting read below shows the bought outfit was saved
        // even though back left the screen.
        Run("press Character.ShowOutfitScreen", "wait 2", "press Outfit_1000802", "wait 2", "press Character.Item_BuyCallback", "key Escape", "wait 1");
        string lOutfit;
        User.Instance.GetSetting("Outfit_Outfit", out lOutfit);
        Assert.Equal("hugocharacter_adventurer_outfit", lOutfit);
        Run("press Character.ShowOutfitScreen", "wait 2");
        // Reopening the screen must not add a second preview: exactly one CharacterHandler is
        // named UICharacter.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<CharacterHandler>(), h => h.name == "UICharacter");
        Run("key Escape", "wait 1");

        // Too few gems for save me: back on the gem offer lets the countdown end the run
        User.Instance.SetSettingCloud("Currency_Gems", 0);
        StartRun();
        Until(() => UIScreen.TopScreen == UISingletonScreen<SaveMeScreen>.Instance, 600);
        Run("wait 0.5", "press SaveMeScreen.SaveMeWithGems");
        Assert.IsType<SaveMeGemsPopup>(UIScreen.TopScreen);
        Run("key Escape");
        // Until allows up to 300 frames for the countdown to end the run.
        Until(() => Game.state == GameController.State.MainMenu, 300);
    }

    [Fact]
    public void TheCraftedPickupTutorialHoldsTheIntroUntilThePickupIsUsed()
    {
        Boot();
        Game.tutorialComplete = true;
        User.Instance.SetSettingCloud("CraftedPickup_StartMagnet1", 1);
        // Set on the singleton before start, so the run that starts next holds its intro for the
        // tutorial.
        CraftedPickupHudTutorial.Instance.ShowTutorialNextRun = true;
        Run("press MainMenuScreen.Callback_StartGame");
        // A time scale of 0 marks the tutorial freezing the game. The 2 s that follow show the
        // intro staying held.
        Until(() => Time.timeScale == 0f, 600);
        Run("wait 2");
        Assert.Equal(GameController.State.Intro, Game.state);
        Assert.True(UI.Instance.GetPanel("CraftedPickupTutorialFade").gameObject.activeSelf);

        // The highlighted copy of the magnet tile over the fade
        Run("press CraftedPickupTutorialFade/StartMagnet1 (MiderelCraftablePickup)(Clone)/m_LayoutAvailable", "wait 0.1");
        // Using the pickup restores the time scale, clears the flag so the next run shows no
        // tutorial, and hides the fade. The run then reaches Endless.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CraftedPickupHudTutorial.Instance.ShowTutorialNextRun);
        Assert.False(UI.Instance.GetPanel("CraftedPickupTutorialFade").gameObject.activeSelf);
        Until(() => Game.state == GameController.State.Endless, 300);
    }

    [Fact]
    public void ARunInTheForestFindsItsMineralForCrafting()
    {
        Boot();
        CraftingTutorial.Instance.TutorialComplete = true;
        MiderelCraftingManager lCrafting = MiderelCraftingManager.Instance;
        StartRun();
        // The default theme's run finds one IronChunk within 300 frames.
        Until(() => lCrafting.GetCraftableInventoryCount(lCrafting.FindCraftable("IronChunk")) == 1, 300);

        // Restart boots a fresh process on the same data folder, so the crafting menu's "Count: 1"
        // must come from saved data.
        Restart();
        Run("press CraftingPage.ShowMenu", "wait 1");
        Assert.Contains("Count: 1", Screen());

        // The forest at dusk, chosen on theme select, has its own mineral
        Run("key Escape", "wait 1");
        // 1000 coins are set before theme select. The presses choose Forest at Dusk and confirm
        // the loading screen twice, with 3 s in between.
        User.Instance.SetSettingCloud("Currency_Coins", 1000);
        Run("press ThemeSelectScreen.ShowMenu", "wait 1", "press Forest at Dusk/Available/Button", "press ThemeLoadingScreen.OnOkayPressed", "wait 3", "press ThemeLoadingScreen.OnOkayPressed");
        StartRun();
        // The next run, in that theme, finds one GlowingMushroom.
        Until(() => lCrafting.GetCraftableInventoryCount(lCrafting.FindCraftable("GlowingMushroom")) == 1, 300);
    }

    [Fact]
    public void DeathOffersSaveMeAndTheRunEndsThroughTheEndPages()
    {
        Boot();
        List<GameController.State> lStates = new List<GameController.State>();
        Game.OnDidBeginState += (pOld, pNew) => lStates.Add(pNew);
        StartRun();
        // Mission progress is raised directly before the run; by the end of the test the mission
        // level is 2.
        MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectCoins, 45);
        MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectPickups, 3);

        // No jump at the tutorial's hurdle: the runner dies, and a new player is given gems
        Until(() => UIScreen.TopScreen == UISingletonScreen<SaveMeScreen>.Instance, 600);
        Run("wait 1.2");
        // After 1.2 s the gem tutorial popup lies over the save me screen. Hiding it reveals the
        // first cost, 1 gem.
        Assert.Contains("SaveMeGame > GetmTutorialPopup", Screen());
        Run("press GemTutorial.HideMenu");
        Assert.Contains("SaveMe Gems Cost: 1", Screen());
        Run("press SaveMeScreen.SaveMeWithGems", "wait 0.5");
        Assert.Equal(GameController.State.Endless, Game.state);
        Assert.Equal(MiderelController.eState.Endless, Runner.MiderelState);
        // After paying 1 gem the run resumes in Endless with 4 gems left.
        Assert.Equal(4, Setting("Currency_Gems"));

        // The second death costs twice as much; letting it time out ends the run
        Until(() => UIScreen.TopScreen == UISingletonScreen<SaveMeScreen>.Instance, 600);
        Run("wait 0.1");
        // The second save me costs 2 gems. Left alone for 4 s, its countdown runs out and the
        // goals end flow opens, with the run's 5 coins saved.
        Assert.Contains("SaveMe Gems Cost: 2", Screen());
        Run("wait 4");
        Assert.Contains("screens: GoalsEndFlowInner", Screen());
        Assert.Equal(5, Setting("Currency_Coins"));

        // Skipped while a point ball flies: the rest is paid at once, which raises the speed level
        Run("press GoalsEndScreen.Next", "wait 0.4", "press GoalsEndScreen.Next", "wait 1");
        // After the skip, 1 s is enough for the level name to read Speed level 2.
        Assert.Contains("m_LevelName: Speed level 2", Screen());
        Run("press GoalsEndScreen.Next", "press SpeedLevelUpgradePopup.Close");
        Assert.DoesNotContain("Exception", m_Out.ToString());
        // Each death returns to Endless when paid or goes on to Result when left to time out, and
        // Result leads to MainMenu.
        Assert.Equal(new List<GameController.State> { GameController.State.Intro, GameController.State.Endless, GameController.State.Death,
            GameController.State.Endless, GameController.State.Death, GameController.State.Result, GameController.State.MainMenu }, lStates);
        Assert.Contains("screens: MainMenuScreen", Screen());
        Assert.Equal(2, MissionManager.Instance.CurrentLevel);
        // A new run must still start after the whole end flow.
        StartRun();
    }

    [Fact]
    public void StateChangesFollowTheirRules()
    {
        Boot();
        List<GameController.State> lStates = new List<GameController.State>();
        Game.OnDidBeginState += (pOld, pNew) => lStates.Add(pNew);
        // MainMenu(false) while already in the main menu raises no state event. MainMenu(true)
        // raises one anyway.
        Game.MainMenu(false);
        Assert.Empty(lStates);
        Game.MainMenu(true);
        Assert.Equal(new List<GameController.State> { GameController.State.MainMenu }, lStates);

        // Cloud syncing is only entered from the main menu or the results, never from a run
        StartRun();
        // SetState is private, so it is reached by reflection. Invoke wraps whatever the method
        // throws in TargetInvocationException, and the inner NotImplementedException is the
        // refusal of CloudSyncing during a run.
        System.Reflection.MethodInfo lSetState = typeof(GameController).GetMethod("SetState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Exception lError = Assert.Throws<System.Reflection.TargetInvocationException>(() => lSetState.Invoke(Game, new object[] { GameController.State.CloudSyncing, false }));
        Assert.IsType<NotImplementedException>(lError.InnerException);
    }

    [Fact]
    public void PausingOutsideARunOrWhileBlockedShowsNoPauseMenu()
    {
        Boot();
        // Outside a run, pause leaves the time scale at 1, and no pause menu is left in the stack
        // after resume.
        Run("pause");
        Assert.Equal(1f, Time.timeScale);
        Run("resume");
        Assert.False(UIScreen.IsScreenInStack(UISingletonScreen<PauseMenu>.Instance));

        // The purchase tutorial's blocker turns the back button off while it is enabled
        StartRun();
        GameObject lBlocker = new GameObject("Blocker");
        // The blocker sits on a new active object. While it is enabled, back opens nothing;
        // deactivating its object lets back open the pause menu again.
        lBlocker.AddComponent<PurchaseTutorialBackBlocker>();
        Run("key Escape");
        Assert.False(UIScreen.IsScreenInStack(UISingletonScreen<PauseMenu>.Instance));
        lBlocker.SetActive(false);
        Run("key Escape");
        Assert.True(UIScreen.IsScreenInStack(UISingletonScreen<PauseMenu>.Instance));
    }

    [Fact]
    public void StatsSavedBeforeALoadReportAnError()
    {
        Boot();
        // This Stats was never loaded. Saving logs the error yet still writes the value, so 7
        // reaches DistanceInTheme.
        GameController.Stats lStats = new GameController.Stats();
        lStats.distanceInTheme = 7f;
        lStats.SaveStats();
        Assert.Contains("Trying to save stats without having attempted to load them first", m_Out.ToString());
        float lSaved;
        User.Instance.GetSetting("DistanceInTheme", out lSaved);
        Assert.Equal(7f, lSaved);

        // The log length is taken before the load and save. An unchanged length shows that a save
        // after a load logs nothing.
        string lLogged = m_Out.ToString();
        lStats.LoadStats();
        lStats.SaveStats();
        Assert.Equal(lLogged.Length, m_Out.ToString().Length);
    }
}

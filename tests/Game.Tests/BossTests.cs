using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A theme change in a run and the boss battle, played from the start as a player would;
/// then the rules they rest on: the endless state stack, the tunnel triggers, and the boss's lives
/// and a hit in the battle.
/// </summary>
public class BossTests : StartTest
{
    static Scylla Boss { get { return SingletonMonoBehaviour<Scylla>.Instance; } }

    float m_NextTap;
    int m_Taps;

    /// <summary>
    /// A player past the tutorial starts a run (the track past the start is drawn at random).
    /// </summary>
    new void StartRun()
    {
        Game.tutorialComplete = true;
        Run("press MainMenuScreen.Callback_StartGame");
        Until(() => Game.state == GameController.State.Endless, 600, false);
        UnityEngine.Random.InitState(5);
    }

    /// <summary>
    /// Frames until pDone, played (pPlay) or only stepped.
    /// </summary>
    void Until(Func<bool> pDone, int pMaxFrames, bool pPlay = true)
    {
        for (int i = 0; i < pMaxFrames && !pDone(); i++)
        {
            if (pPlay)
            {
                Play();
            }
            else
            {
                m_Commands.Step(1);
            }
        }
        Assert.True(pDone(), "timed out in " + Game.state + ", runner " + Runner.MiderelState);
    }

    EndlessStateBase TopState()
    {
        return Field<EndlessStateStack>(Game.endlessTrackController, "m_StateStack").Peek();
    }

    static int Lane()
    {
        return Field<int>(Runner, "m_Lane");
    }

    /// <summary>
    /// One frame played as a player would: a swipe around what comes in the runner's lane (what is
    /// ahead on the track, the boss's walkers from behind), a tap on a target walker behind the
    /// runner in its lane, where the boss camera's centre looks, and a swipe over to a target's lane.
    /// </summary>
    void Play()
    {
        MiderelController.eState lState = Runner.MiderelState;
        if (lState != MiderelController.eState.Endless && lState != MiderelController.eState.Boss)
        {
            m_Commands.Step(1);
            return;
        }
        Vector3 lFront = Runner.GetMiderelCollisionFront();
        float lSpeed = Mathf.Max(Runner.CurrentVelocity, 1f);
        float lFloor = Runner.transform.position.y - Field<float>(Runner, "m_Height");
        float[] lTimes = { 9f, 9f, 9f };
        int[] lKinds = new int[3];
        foreach (BoxCollider lBox in UnityEngine.Object.FindObjectsOfType<BoxCollider>())
        {
            int lLayer = lBox.gameObject.layer;
            if (lBox.enabled && !lBox.isTrigger && (lLayer == (int)GameController.GameLayers.Obstacle || lLayer == (int)GameController.GameLayers.ObstacleTrigger))
            {
                Bounds lBounds = lBox.bounds;
                int lKind = lBounds.max.y - lFloor <= 1f ? 1 : lBounds.min.y - lFloor >= 1f ? 2 : 0;
                Threat(lBounds.min.x, lBounds.max.x, (lBounds.min.z - lFront.z) / lSpeed, lBounds.max.z < lFront.z - 1f, lKind, lTimes, lKinds);
            }
        }
        int lTarget = -1;
        foreach (BossWalkerController lWalker in UnityEngine.Object.FindObjectsOfType<BossWalkerController>())
        {
            ReturnFireObject lReturn = lWalker.GetComponent<ReturnFireObject>();
            if (lReturn != null && lReturn.started)
            {
                continue;
            }
            Vector3 lAt = lWalker.transform.position;
            float lGap = Runner.transform.position.z - lAt.z - 0.8f;
            Threat(lAt.x - 1f, lAt.x + 1f, lGap / Mathf.Max(lWalker.speed - Runner.CurrentVelocity, 1f), lGap < -1.6f, 1, lTimes, lKinds);
            if (lReturn != null && Mathf.Abs(lAt.x - Runner.transform.position.x) < 1f && lGap > 1f && lGap < 7f && Time.time >= m_NextTap)
            {
                m_NextTap = Time.time + 0.3f;
                m_Taps++;
                Run("tap");
                return;
            }
            if (lReturn != null && lGap > 3f)
            {
                lTarget = Mathf.RoundToInt(lAt.x / 2.5f) + 1;
            }
        }

        int lLane = Lane();
        float lNow = lTimes[lLane];
        if (lNow < 0.6f)
        {
            foreach (int lSide in new int[] { lLane - 1, lLane + 1 })
            {
                if (lSide >= 0 && lSide <= 2 && lTimes[lSide] > 0.8f && Runner.OnGround)
                {
                    Run(lSide < lLane ? "swipe left" : "swipe right");
                    return;
                }
            }
            if (lKinds[lLane] == 1 && lNow < 0.3f && Runner.OnGround)
            {
                Run("swipe up");
                return;
            }
            if (lKinds[lLane] == 2 && lNow < 0.4f)
            {
                Run("swipe down");
                return;
            }
        }
        else if (lTarget >= 0 && lTarget != lLane && Runner.OnGround)
        {
            // Over to the lane of a target coming up behind
            int lSide = lTarget < lLane ? lLane - 1 : lLane + 1;
            if (lTimes[lSide] > 0.8f)
            {
                Run(lSide < lLane ? "swipe left" : "swipe right");
                return;
            }
        }
        m_Commands.Step(1);
    }

    /// <summary>
    /// Notes a threat over x pMinX..pMaxX, reached in pTime seconds, in each lane it covers.
    /// </summary>
    static void Threat(float pMinX, float pMaxX, float pTime, bool pPassed, int pKind, float[] pTimes, int[] pKinds)
    {
        for (int l = 0; l < 3 && !pPassed; l++)
        {
            float lX = (l - 1) * 2.5f;
            if (pMaxX > lX - 0.5f && pMinX < lX + 0.5f && pTime < pTimes[l])
            {
                pTimes[l] = pTime;
                pKinds[l] = pKind;
            }
        }
    }

    static void LayPickup(string pTag)
    {
        GameObject lPickup = new GameObject(pTag);
        lPickup.tag = pTag;
        lPickup.transform.position = Runner.transform.position + new Vector3(0f, 0.75f, 1f);
        lPickup.AddComponent<PickupBase>();
    }

    [Fact]
    public void TheRightTunnelLoadsItsThemeAndTheRunGoesOnInIt()
    {
        Boot();
        StartRun();
        EndlessThemeDescriptor lStart = Game.endlessTrackController.endlessState.currentTheme;

        // After the transition distance the two tunnels come up; the runner takes the right one
        ThemeSelectState lSelect = Game.endlessTrackController.themeSelectState;
        Until(() => TopState() == lSelect, 2700);
        Assert.InRange(Runner.DistanceUnscaled, 400f, 601f);
        Until(() => FindTrigger("ThemeSelect1") != null && FindTrigger("ThemeSelect1").transform.position.z - Runner.transform.position.z < 40f, 900);
        EndlessThemeDescriptor lOffered = Field<EndlessThemeDescriptor>(Field<object[]>(lSelect, "chosenTunnelData")[1], "themeDescriptor");
        Assert.False(lOffered.IsEqualTo(lStart));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ThemeTunnelPlaceholder>().Length);
        while (Lane() < 2)
        {
            Run("swipe right");
        }
        Until(() => TopState() == Game.endlessTrackController.themeLoadState, 120, false);
        Assert.True(Field<bool>(Game.endlessTrackController.themeLoadState, "useLeftTunnelTrack") == false);

        // The theme loads while the runner is in the tunnel, and the run goes on in it
        Until(() => TopState() == Game.endlessTrackController.endlessState, 900);
        Assert.True(Game.endlessTrackController.endlessState.currentTheme.IsEqualTo(lOffered));
        EndlessThemeDescriptor lSaved;
        Assert.True(EndlessState.TryGetSavedTheme(Game.endlessTrackController.themePackage, out lSaved));
        Assert.True(lSaved.IsEqualTo(lOffered));
        Until(() => Game.endlessTrackController.currentNode.GetEndlessUserData().themeDescriptor.IsEqualTo(lOffered), 600);
        Assert.Equal(GameController.State.Endless, Game.state);
        Assert.Equal(MiderelController.eState.Endless, Runner.MiderelState);
        Assert.DoesNotContain("Exception", m_Out.ToString());
    }

    static ThemeSelectTrigger FindTrigger(string pName)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<ThemeSelectTrigger>(), t => t.name == pName);
    }

    [Fact]
    public void AFullDailyWordOpensTheBossWhoseLivesFallToTapsUntilTheRunLeavesIt()
    {
        Boot();
        List<GameController.State> lStates = new List<GameController.State>();
        Game.OnDidBeginState += (pOld, pNew) => lStates.Add(pNew);
        StartRun();
        EndlessThemeDescriptor lTheme = Game.endlessTrackController.endlessState.currentTheme;

        // The day's word, letter by letter, unlocks the boss (the word is fetched as a cloud
        // download does, if the start has not fetched it)
        LetterPickupManager lWord = LetterPickupManager.Instance;
        if (!lWord.WordAvailable)
        {
            lWord.RefreshDailyWordData();
        }
        Until(() => lWord.WordAvailable, 30, false);
        for (int i = 0; i < lWord.CurrentWord.Length; i++)
        {
            LayPickup("Pickup_LetterPickup");
            Run("wait 0.1");
        }
        Assert.True(lWord.TodayComplete);

        // After the transition distance the boss's entry comes instead of the tunnels
        Until(() => Game.state == GameController.State.Boss, 2700);
        Assert.Equal(3, Boss.m_ScyllaLife);
        Until(() => Boss.m_ScyllaLife < 3, 900);
        Assert.Equal(2f / 3f, Boss.m_ScyllaLifeUI.value, 3);
        Until(() => Game.state == GameController.State.Endless, 3600);
        Assert.Equal(0, Boss.m_ScyllaLife);
        Assert.True(m_Taps >= 3);

        // Back on the endless track, in the theme the run had
        Assert.Equal(new List<GameController.State> { GameController.State.Intro, GameController.State.Endless, GameController.State.Boss, GameController.State.Endless }, lStates);
        Assert.Same(Game.endlessTrackController.endlessState, TopState());
        Assert.True(Game.endlessTrackController.gameObject.activeSelf);
        int lBosses;
        User.Instance.GetSetting("Boss_Count", out lBosses);
        Assert.Equal(1, lBosses);
        float lZ = Runner.transform.position.z;
        Until(() => Game.endlessTrackController.currentNode.GetEndlessUserData().themeDescriptor.IsEqualTo(lTheme), 300);
        Assert.Equal(MiderelController.eState.Endless, Runner.MiderelState);
        Assert.True(Runner.transform.position.z > lZ + 10f);
        Assert.Contains("screens: HUDInternal", Screen());
        Assert.DoesNotContain("Exception", m_Out.ToString());
    }

    [Fact]
    public void AHitInTheBossOffersSaveMeWhichResumesTheWalkersAndTheSecondLevelHasFourLives()
    {
        Boot();
        User.Instance.SetSettingCloud("Boss_Count", 2);
        Game.debugStartModeEnabled = true;
        Game.debugStartMode = EndlessState.DebugStartMode.Boss;
        List<GameController.State> lStates = new List<GameController.State>();
        Game.OnDidBeginState += (pOld, pNew) => lStates.Add(pNew);
        Run("press MainMenuScreen.Callback_StartGame");
        Until(() => Runner.MiderelState == MiderelController.eState.Boss, 1200, false);

        // Two plays of the first level move her to the second, with four lives on the HUD ring
        Assert.Equal(4, Boss.m_ScyllaLife);
        Transform lRing = UISingletonScreen<HUDEndlessPage>.Instance.m_BossSegmentTransfrom;
        Assert.Equal(4, Array.FindAll(lRing.GetComponentsInChildren<Transform>(), t => t.parent == lRing && t.gameObject.activeSelf).Length);

        // A walker that is not dodged knocks the runner down: save me, bought with gems, puts the
        // runner back in the battle and the walkers come again
        Until(() => UIScreen.TopScreen == UISingletonScreen<SaveMeScreen>.Instance, 600, false);
        Assert.Equal(GameController.State.Boss, Game.state);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<BossWalkerController>());
        Run("wait 1.2", "press GemTutorial.HideMenu", "press SaveMeScreen.SaveMeWithGems");
        Assert.Equal(MiderelController.eState.Boss, Runner.MiderelState);
        Until(() => UnityEngine.Object.FindObjectsOfType<BossWalkerController>().Length > 0, 300, false);
        Assert.Equal(4, Boss.m_ScyllaLife);

        // Letting the next save me run out ends the run from the boss (no goal was met, so no end
        // page shows)
        Until(() => UIScreen.TopScreen == UISingletonScreen<SaveMeScreen>.Instance, 600, false);
        Until(() => Game.state == GameController.State.MainMenu, 300, false);
        Assert.Equal(new List<GameController.State> { GameController.State.Intro, GameController.State.Endless, GameController.State.Boss,
            GameController.State.Result, GameController.State.MainMenu }, lStates);
        Assert.False(Field<BossTrackController>(Boss, "m_BossTrackController").gameObject.activeSelf);
        Assert.DoesNotContain("Exception", m_Out.ToString());
    }

    [Fact]
    public void TunnelTriggersChooseByTheirLastDigitAndTheBossTriggerStartsTheBoss()
    {
        List<string> lChosen = new List<string>();
        Action<int> lOnTheme = i => lChosen.Add(i.ToString());
        Action lOnBoss = () => lChosen.Add("Boss");
        ThemeSelectTrigger.OnThemeSelected += lOnTheme;
        ThemeSelectTrigger.OnBossSelected += lOnBoss;
        foreach (string lName in new string[] { "ThemeSelect0", "ThemeSelect1", "ThemeSelect9", "ThemeSelectBoss" })
        {
            new GameObject(lName).AddComponent<ThemeSelectTrigger>().OnTriggerEnter(null);
        }
        ThemeSelectTrigger.OnThemeSelected -= lOnTheme;
        ThemeSelectTrigger.OnBossSelected -= lOnBoss;
        // A digit of 9 or more falls back to the first tunnel
        Assert.Equal(new List<string> { "0", "1", "0", "Boss" }, lChosen);
    }

    /// <summary>
    /// A state that notes what the stack tells it.
    /// </summary>
    class NotingState : EndlessStateBase
    {
        public List<string> m_Notes;

        public override void OnPush() { m_Notes.Add(name + " push"); }
        public override void OnPop() { m_Notes.Add(name + " pop"); }
        public override void OnGainFocus() { m_Notes.Add(name + " gain"); }
        public override void OnLoseFocus() { m_Notes.Add(name + " lose"); }
        public override void UpdateStateForeground() { m_Notes.Add(name + " front"); }
        public override void UpdateStateBackground() { m_Notes.Add(name + " back"); }
    }

    [Fact]
    public void TheStateStackGivesFocusToItsTopAndTakesAStateOnce()
    {
        List<string> lNotes = new List<string>();
        NotingState[] lStates = new NotingState[3];
        for (int i = 0; i < lStates.Length; i++)
        {
            lStates[i] = new GameObject("S" + i).AddComponent<NotingState>();
            lStates[i].m_Notes = lNotes;
        }
        EndlessStateStack lStack = new EndlessStateStack();
        lStack.PushState(lStates[0]);
        lStack.PushState(lStates[1]);
        Assert.Equal(new List<string> { "S0 push", "S0 gain", "S0 lose", "S1 push", "S1 gain" }, lNotes);

        // A state already on the stack is refused
        lNotes.Clear();
        lStack.PushState(lStates[0]);
        Assert.Empty(lNotes);
        Assert.Contains("State has already been pushed! State:S0", m_Out.ToString());
        Assert.Same(lStates[1], lStack.Peek());

        // Only the top updates in front; the others update behind it, top down
        lStack.PushState(lStates[2]);
        lNotes.Clear();
        lStack.UpdateStates();
        Assert.Equal(new List<string> { "S2 front", "S1 back", "S0 back" }, lNotes);

        lNotes.Clear();
        lStack.PopState();
        Assert.Equal(new List<string> { "S2 lose", "S2 pop", "S1 gain" }, lNotes);
        lNotes.Clear();
        lStack.ClearStates();
        Assert.Equal(new List<string> { "S1 lose", "S1 pop", "S0 gain", "S0 lose", "S0 pop" }, lNotes);
        Assert.Null(lStack.Peek());
        Assert.False(lStack.Contains(lStates[0]));
    }
}

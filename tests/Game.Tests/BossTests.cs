using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// J6 a theme change in a run and J7 the boss battle, played from the start as a player would;
/// then the rules they rest on: the endless state stack, the tunnel triggers, and the boss's lives
/// and a hit in the battle.
/// </summary>
public class BossTests : StartTest
{
    static MiderelController Runner { get { return MiderelController.Instance; } }
    static GameController Game { get { return GameController.Instance; } }
    static Scylla Boss { get { return SingletonMonoBehaviour<Scylla>.Instance; } }

    float m_NextTap;
    int m_Taps;

    public BossTests()
    {
        // What a new process starts with: no handler left on the track triggers' static events by
        // an earlier game's states
        foreach (string lEvent in new string[] { "OnThemeSelected", "OnBossSelected" })
        {
            typeof(ThemeSelectTrigger).GetField(lEvent, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }
        typeof(ThemeTunnelPlaceholder).GetField("GetTunnelEntranceModelPrefabFunc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// A player past the tutorial starts a run (the track past the start is drawn at random).
    /// </summary>
    void StartRun()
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
    /// ahead on the track, the boss's walkers from behind) and a tap on a target walker behind the
    /// runner in its lane, where the boss camera's centre looks.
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
        Until(() => TopState() == lSelect, 1800);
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

        // The day's word, letter by letter, unlocks the boss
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
        Until(() => Game.state == GameController.State.Boss, 1800);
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
        Run("wait 1");
        Assert.Equal(MiderelController.eState.Endless, Runner.MiderelState);
        Assert.True(Runner.transform.position.z > lZ + 10f);
        Assert.Contains("screens: HUDInternal", Screen());
        Assert.DoesNotContain("Exception", m_Out.ToString());
    }
}

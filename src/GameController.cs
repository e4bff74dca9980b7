/*
 * Runs the game's top-level flow as a singleton. One State value moves through loading, cloud
 * sync, main menu, intro, endless running, boss, death, result and exit. Every change goes through
 * SetState, which runs EndState for the old value and then BeginState for the new one, raising
 * will/did events around both. Start launches the LoadAll coroutine, which builds the endless and
 * boss tracks with weighted progress and then enters MainMenu; MainMenu queues a track pool job
 * that Update advances frame by frame, and PrepareTrackForEndless finishes it before a run. Update
 * also drives per-state work, deferred connectivity tasks and the back button, while the pause
 * handlers freeze and restore time scale; run stats, the tutorial flag and the notification
 * preference live in User settings.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using ResourceMan;
using BrivaRo.FFBundleManager;
using EvneDor.Store.Core;
using MessageScreens;
using CloudSyncScreens;
using EvneDor;

public class GameController : SingletonMonoBehaviour<GameController>, ValidationUtility.IValidatable
{
    const float kLoadingBarInitial = 0.1f;

    #region Game Exit
    /// <summary>
    /// Each registered exit delegate is handed an Action it must call once when it is ready.
    /// BeginState(ExitGame) counts those calls down, and Update finishes the exit when the count
    /// reaches zero.
    /// </summary>
    public delegate void GameExitDelegate(Action OnDelegateReadyForExit);
    List<GameExitDelegate> m_GameExitDelegates = new List<GameExitDelegate>();
    /// <summary>
    /// Update invokes this without a check once the exit delegates have all called back, so
    /// ExitGame must be entered through BeginExitGame, which stores it first.
    /// </summary>
    Action m_ExitGameCompleteAction = null;
    /// <summary>
    /// Number of exit delegates that have not yet called back. Update compares it with zero
    /// exactly.
    /// </summary>
    private int m_PendingGameExitDelegates = 0;

    #endregion

    #region Misc variables

    [Header("~ Technical ~")]
    public int m_FPSLimitInEditor = 60;
    public int m_FPSLimitInEditorRange = 5;
    public bool m_FPSLimitInEditorEnabled = false;

    // Pause vars
    bool m_SkipPauseOnNextResume;

    [SerializeField]
    [Header("~ Warmup Shaders")]
    [Tooltip("To update, play the game and record the shader variants used during a play session from the editor (under Graphics Settings), save them out as an asset")]
    ShaderVariantCollection m_WarmupShaders;

    /// <summary>
    /// Replaced in Start by an indicator bound to the primary connectivity monitor. Entering Intro
    /// sets IsInsideDisplayableZone to false; the end of loading and entering ExitGame set it to
    /// true.
    /// </summary>
    public EvneDor.ConnectivityMonitor.IndicatorController OfflineIndicatorController;
    #endregion

    #region Theme Setup
    [SerializeField][HideInInspector]
    int activeThemePackageId;

    [SerializeField][Header ("~ Theme Setup ~")]
    GameThemePackageSet _themePackageSet;

    [Tooltip("Skips the automatic download of themes after the loading screen. Useful for testing downloading themes via the theme select menu")]
    [SerializeField]
    bool m_Debug_SkipDownloadThemes;

    [SerializeField][HideInInspector]
    bool _hideTrackGizmos;

    /// <summary>
    /// Reads true if either this object's flag or the shared TrackSystemHelper flag is set. The
    /// setter writes both so they agree, and Awake copies the combined value into the helper.
    /// </summary>
    public bool hideTrackGizmos {
        get
        {
            return _hideTrackGizmos || TrackSystemHelper.hideTrackGizmos;
        }

        set {
            _hideTrackGizmos = value;
            TrackSystemHelper.hideTrackGizmos = value;
        }
    }

    /// <summary>
    /// Looks up the "Default" entry of the FuzzNetterManager on every access rather than caching
    /// it. Store refreshes and notification registration both go through this.
    /// </summary>
    public EvneDor.AuthenticatedFuzzNetter fuzzNetter
    {
        get { return EvneDor.FuzzNetterManager.Instance["Default"]; }
    }

    public GameThemePackageSet themePackageSet { get { return _themePackageSet; } }

    /// <summary>
    /// Theme lookups in loading, MainMenu setup and ThemeManager initialisation all come through
    /// here. The array is indexed directly, so activeThemePackageId must be a valid index into
    /// gameThemePackages.
    /// </summary>
    public GameThemePackage GetActiveThemePackage()
    {
        return themePackageSet.gameThemePackages[activeThemePackageId];
    }

    [Header("~ Endless Track Builder ~")]
    [SerializeField]
    EndlessTrackControllerData endlessTrackControllerData;

    /// <summary>
    /// Created in LoadTrack by EndlessTrackController.Create and positioned at endlessTrackOffsetZ.
    /// MainMenu, Endless, Boss, pause handling and track preparation all use it, so none of them
    /// may run before LoadAll's track load.
    /// </summary>
    [HideInInspector]
    public EndlessTrackController endlessTrackController;

    [SerializeField]
    IntroController introController;

    [Tooltip("This is disabled when the intro track is out of sight. Parent things in the scene to this to only be shown when the intro track is")]
    [SerializeField]
    GameObject introRoot = null;
    /// <summary>
    /// Startline model for the current theme, instantiated in BeginState(MainMenu) and parented
    /// under introRoot. DestroyIntroModel removes the previous instance before each re-creation.
    /// </summary>
    GameObject introModel = null;

    [Tooltip("This is used to ensure the end of the animation matches up with startline correctly. See Startline.base")]
    [SerializeField]
    float endlessTrackOffsetZ = -40f;

    public DecorationLevel decorationLevel = DecorationLevel.Fantastic;

    /// <summary>
    /// Set true when LoadTrack starts. It becomes false only in LoadAll's final asset callback,
    /// after MainMenu has begun.
    /// </summary>
    public bool isLoading { get; private set; }

    #endregion

    #region Track lists
    [Header("~ Track Lists ~")]
    public TrackSectionListData tutorialTrackList;
    public EndlessTrackCriteriaData startTrackCriteria;
    public EndlessTrackCriteriaData newThemeStartTrackCriteria;
    #endregion

    #region Debug Start
    [Header("~ Debug Start Data ~")]
    public bool debugStartModeEnabled;
    public EndlessState.DebugStartMode debugStartMode;
    public EndlessState.DebugStartData debugStartData;

    private int moonbugToggleDebugStartFuncId = -1;

    /// <summary>
    /// Gives the mode name only while debug start is enabled. A disabled mode reads "Default"
    /// whatever debugStartMode holds.
    /// </summary>
    public string DebugStartToString()
    {
        if (debugStartModeEnabled)
        {
            return debugStartMode.ToString();
        }
        return "Default";
    }

    #endregion
    /// <summary>
    /// Incremented on each entry into Boss and reset to zero by RunEnd, so it counts boss
    /// encounters in the current run.
    /// </summary>
    public int BossPlayCounterThisRun { get; private set; }
    /// <summary>
    /// Null until first read, meaning the stored setting has not been loaded yet.
    /// </summary>
    private bool? m_UserNotifications = null;

    /// <summary>
    /// On first read, loads the "UserNotifications" user setting, treats a missing setting as
    /// enabled, and caches the result. The setter writes back to user settings only when the value
    /// actually changes.
    /// </summary>
    public bool UserNotificationsEnabled
    {
        get
        {
            if (m_UserNotifications == null)
            {
                bool lInitialValue;
                if (!SingletonMonoBehaviour<User>.Instance.GetSetting("UserNotifications", out lInitialValue))
                {
                    lInitialValue = true;
                }

                m_UserNotifications = lInitialValue;
            }

            return m_UserNotifications.Value;
        }
        set 
        {
            if (m_UserNotifications.Value != value)
            {
                m_UserNotifications = value;
                SingletonMonoBehaviour<User>.Instance.SetSetting("UserNotifications", m_UserNotifications.Value);
            }
        }
    }
    public bool debugDisableRandom;
    /// <summary>
    /// Set true on entering Intro and false again in RunEnd.
    /// </summary>
    bool m_IsRunActive = false;
    GameController.State m_GameState = State.Null;

    /// <summary>
    /// Theme descriptor of the last current node seen in Endless. Distance stats keep using it on
    /// frames where the controller has no current node.
    /// </summary>
    EndlessThemeDescriptor lastEndlessTheme;

    /// <summary>
    /// Captured when the app pauses so the resume branch can log how many minutes it was away.
    /// </summary>
    private DateTime m_SystemTime;
    private float lastFrameTime;

    /// <summary>
    /// Reset to zero in BeginState and advanced by unscaled delta time in Update, so it keeps
    /// counting while time scale is zero.
    /// </summary>
    public float gameStateAge { get; private set; }

    #region Stats
    [Header("~ Stats ~")]
    public Stats stats = new Stats();

    /// <summary>
    /// Run distances persisted through User settings. endlessDistanceSinceTutorial grows with
    /// Miderel's velocity delta, and distanceInTheme grows with the scaled delta and drops to zero
    /// in transition themes. Both are saved on leaving Endless or Boss, on RunEnd, on pause and on
    /// tutorial reset.
    /// </summary>
    [Serializable]
    public class Stats
    {
        public float endlessDistanceSinceTutorial;
        public float distanceInTheme;

        /// <summary>
        /// Counts LoadStats calls. SaveStats only checks it for zero to warn that saving unloaded
        /// values would overwrite stored ones, and it saves anyway.
        /// </summary>
        private int loaded = 0;

        public Stats() { }

        /// <summary>
        /// Start calls this before entering any state that saves stats.
        /// </summary>
        public void LoadStats()
        {
            loaded++;
            SingletonMonoBehaviour<User>.Instance.GetSetting("EndlessDistanceSinceTutorial", out endlessDistanceSinceTutorial);
            SingletonMonoBehaviour<User>.Instance.GetSetting("DistanceInTheme", out distanceInTheme);
        }

        public void SaveStats()
        {
            if (loaded == 0)
            {
                UnityEngine.Debug.LogError("Trying to save stats without having attempted to load them first. This will wipe saved values!");
            }
            SingletonMonoBehaviour<User>.Instance.SetSetting("EndlessDistanceSinceTutorial", endlessDistanceSinceTutorial);
            SingletonMonoBehaviour<User>.Instance.SetSetting("DistanceInTheme", distanceInTheme);
        }
    }
    #endregion

    #region Delegates/Events

    /// <summary>
    /// Handlers receive (old, new). Within one SetState they fire as OnWillExitState,
    /// OnDidExitState, OnWillBeginState, then OnDidBeginState. During OnWillBeginState the state
    /// property still reports the old state.
    /// </summary>
    public delegate void StateChange(State pOldState, State pNewState);
    public event StateChange OnWillExitState;
    public event StateChange OnDidExitState;
    public event StateChange OnWillBeginState;
    public event StateChange OnDidBeginState;

    public delegate void EndlessStart(ResourceMan.Context pTheme);
    /// <summary>
    /// Raised while entering Intro, with the current endless node's theme context.
    /// </summary>
    public event EndlessStart OnRunWillStart;

    public event Action OnRunWillEnd;
    /// <summary>
    /// Raised first on entering MainMenu, before Miderel, missions and the endless track are reset.
    /// </summary>
    public event Action OnRunWillReset;

    public delegate void PauseDelegate(bool lState);
    /// <summary>
    /// Subscribers are added to m_PauseCallback. Awake replaces that field with
    /// ApplicationPauseCallback, so anything subscribed after Awake runs after the built-in
    /// handler.
    /// </summary>
    public event PauseDelegate PauseCallback { add { m_PauseCallback += value; } remove { m_PauseCallback -= value; } }

    PauseDelegate m_PauseCallback = null;
    /// <summary>
    /// Last pause state passed to m_PauseCallback. OnApplicationPause only invokes the callback
    /// when the incoming value differs, so repeated focus and pause notifications collapse into
    /// one.
    /// </summary>
    bool m_Paused = false;
    #endregion

    //###############################################################
    // METHOD:              BackButtonFN
    //---------------------------------------------------------------
    // PURPOSE:
    // Get and set the back button function delegate
    //###############################################################
    public delegate void backButtonDelegate();

    backButtonDelegate m_backButtonDel = null;

    /// <summary>
    /// Invoked by Update when Escape is released and BackButtonEnabled is true. BeginState clears
    /// it on every state change, so a screen wanting back handling must set it after its state has
    /// begun.
    /// </summary>
    public backButtonDelegate BackButtonFN
    {
        get { return m_backButtonDel; }
        set { m_backButtonDel = value; }
    }

    #region Game Loading

    /// <summary>
    /// Time budget for the YieldTimer used by LoadAll's track load and by the pool object
    /// initialisation in PrepareTrackForEndless.
    /// </summary>
    public float yieldTime = 0.05f;

    public float MainMenuLoadingProgress { get; private set; }
    [SerializeField]
    bool _tutorialComplete;

    /// <summary>
    /// Reads as true whenever debug start mode is enabled, whatever the stored flag says. The
    /// setter writes the cloud setting only when the flag changes; Start and OnCloudDataDownloaded
    /// write the backing field directly, without saving.
    /// </summary>
    public bool tutorialComplete
    {
        get
        {
            return debugStartModeEnabled || _tutorialComplete;
        }

        set
        {
            if(_tutorialComplete != value)
            {
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TutorialComplete", value);
                _tutorialComplete = value;           
            }
        }
    }


    #endregion

    #region Game State
    //###############################################################

    /// <summary>
    /// THE TOP_LEVEL GAME STATES. Must standalone and not depend on gameplay state.
    /// </summary>
    public enum State
    {
        Null = 0,
        Loading = 1,
        CloudSyncing = 2,
        MainMenu = 3,
        Intro = 4,
        Endless = 5,
        Boss = 6,
        Death = 7,
        Result = 8,
        ExitGame = 9,
    }

    public State state { get { return m_GameState; } }

    public int RunCount { get; set; }

    public bool BackButtonEnabled { get; set; }

    /// <summary>
    /// Ignores a request for the current state unless pForceReapply is set, in which case the state
    /// is ended and begun again. Start uses this to run the Null state's begin steps, which set the
    /// sleep timeout.
    /// </summary>
    void SetState(State pState, bool pForceReapply = false)
    {
        if (m_GameState != pState || pForceReapply)
        {
            EndState(m_GameState, pState);
            BeginState(pState);
        }
    }

    /// <summary>
    /// Clears the back button, sets up the new state's systems, applies that state's sleep timeout
    /// and raises OnDidBeginState with the previous state. States without a case here, such as Null
    /// and Loading, get only these shared steps.
    /// </summary>
    protected void BeginState(State pState)
    {
        if (OnWillBeginState != null)
        {
            OnWillBeginState(m_GameState, pState);
        }

        // Set the new states
        State prevState = m_GameState;
        m_GameState = pState;
        gameStateAge = 0f;

        BackButtonFN = null;

        // Top level new state
        {
            switch (pState)
            {
                case State.Loading:
                    {
                        break;
                    }
                case State.CloudSyncing:
                    {
                        // Cloud sync can only be entered from MainMenu or Result. From any other
                        // state the exception is thrown after m_GameState already holds
                        // CloudSyncing and the will-begin event has fired.
                        if (prevState == State.MainMenu || prevState == State.Result)
                        {
                            UIScreen.ClearStack();
                            UISingletonScreen<CloudSynchronisingScreen>.Instance.ShowMenu();
                        }
                        else
                        {
                            throw new NotImplementedException("GameController doesn't know how to handle going into CloudSyncing state from " + prevState + " yet.");
                        }
                        break;
                    }
                // Entering MainMenu resets Miderel's camera, distance, respawn point, velocity and
                // score multiplier plus mission session progress. It then resets the endless track
                // to the saved theme and rebuilds the startline for it.
                case State.MainMenu:
                    {
                        if (OnRunWillReset != null)
                        {
                            OnRunWillReset();
                        }

                        SingletonMonoBehaviour<MiderelController>.Instance.ResetCamera();
                        SingletonMonoBehaviour<MiderelController>.Instance.ResetDistance();
                        SingletonMonoBehaviour<MiderelController>.Instance.ClearRespawnPoint();
                        SingletonMonoBehaviour<MiderelController>.Instance.ResetVelocity();
                        SingletonMonoBehaviour<MiderelController>.Instance.ResetSessionScoreMultipler();

                        SingletonMonoBehaviour<MissionManager>.Instance.ResetSessionProgress();

                        EndlessThemeDescriptor lEndlessStartThemeDescriptor;

                        // Ignore result, will default to what's in ctor
                        EndlessState.TryGetSavedTheme(GetActiveThemePackage().endlessThemePackage, out lEndlessStartThemeDescriptor);                      

                        endlessTrackController.Reset();
                        endlessTrackController.endlessState.PushState(lEndlessStartThemeDescriptor);

                        SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.Music.Menu;
                        SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Menu;

                        EndlessTheme startEndlessTheme = lEndlessStartThemeDescriptor.GetTheme(GetActiveThemePackage().endlessThemePackage);
                        EndlessSubTheme startEndlessSubtheme = lEndlessStartThemeDescriptor.GetSubTheme(GetActiveThemePackage().endlessThemePackage);

                        //Persist any sub theme texture replacements to prevent pops when the startline model is instantiated below.
                        for (int subThemeIndex = 0; subThemeIndex < startEndlessTheme.subThemes.Length; ++subThemeIndex)
                        {
                            startEndlessTheme.subThemes[subThemeIndex].PresentTextureReplacements();
                        }

                        DestroyIntroModel();

                        // The Endless Update hides this root once Miderel is well past the startline,
                        // so MainMenu has to show it again.
                        introRoot.SetActive(true);

                        // Load the startline model            
                        Context lStartLineThemeContext = lEndlessStartThemeDescriptor.GetThemeContext(GetActiveThemePackage().endlessThemePackage);

                        // Loads the theme's startline prefab through ResMan with the theme context
                        // and places it at the theme's intro position and rotation. It is parented
                        // under introRoot, so hiding the root in Endless hides it too.
                        GameObject lStartThemeModelPrefab = ResMan.Instance.LoadObjectWithContext<GameObject>(lStartLineThemeContext, startEndlessTheme.introModel);
                        
                        introModel = Instantiate(lStartThemeModelPrefab) as GameObject;
                        
                        introModel.transform.position = startEndlessTheme.introPos;
                        introModel.transform.rotation = Quaternion.Euler(startEndlessTheme.introRot);
                        introModel.transform.parent = introRoot.transform;
                        
                        StartLineModelController lStartLineModelController = introModel.GetComponent<StartLineModelController>();

                        if (lStartLineModelController)
                        {
                            lStartLineModelController.PlayAmbience(lStartLineThemeContext);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("Expected a StartLineModelController on the intro model: " + startEndlessTheme.introModel + " in theme context:" + lStartLineThemeContext);
                        }

                        // The door shows half progress once the pools are ready and zero
                        // otherwise. PrepareTrackForEndless later drives it up to 1 while it
                        // finishes initialisation.
                        introController.SetDoorMaterialProgress(isTrackIntitialised ? 0.5f : 0);
                        if (!isTrackIntitialised)
                        {
                            // CreateTrackObjectPools is an iterator, so nothing runs here. Update
                            // steps it once per unpaused MainMenu frame, and
                            // FinishTrackInitialiser can drain the rest later.
                            trackInitialiser = CreateTrackObjectPools(lEndlessStartThemeDescriptor);
                            //trackInitialiser is run in update. After all the timers are set.
                        }
                        break;
                    }
                case State.Intro:
                    {
                        SingletonMonoBehaviour<PickupManager>.Instance.ClearPickups();
                        SingletonMonoBehaviour<CameraController>.Instance.BeginUse("FollowCutscene", true);

                        // The offline indicator is hidden for the run, and the run is marked
                        // active before OnRunWillStart is raised.
                        OfflineIndicatorController.IsInsideDisplayableZone = false;
						
						SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.Music.None;

                        m_IsRunActive = true;
                        UISingletonScreen<HUDEndlessPage>.Instance.ShowMenuIntroStart();
                        
                        if (OnRunWillStart != null)
                        {
                            OnRunWillStart(endlessTrackController.currentNode.themeContext);
                        }

                        break;
                    }
                case State.Endless:
                    {
                        SingletonMonoBehaviour<OutfitPowerManager>.Instance.SetupPowers();

                        // Points at the endless track here and at the boss track in Boss.
                        // FixedUpdate resets lane items on whichever one is active.
                        ActiveTrackController = endlessTrackController;

                        //Facebook Metric
                        if (Facebook.Unity.FB.IsLoggedIn)
                        {
                            // Logs "PlayedWithFacebook" at most once per day of year; a missing
                            // "LastFacebookDay" becomes -1, so the first logged-in Endless start
                            // logs. Only the day number is compared, so stored 45 and today 45
                            // means no log, while today 46 logs and stores 46.
                            int lastFacebookDay = 0;
                            if (!SingletonMonoBehaviour<User>.Instance.GetSetting("LastFacebookDay", out lastFacebookDay))
                            {
                                lastFacebookDay = -1;
                            }

                            int currentDay = DateTime.Now.DayOfYear;
                            if (lastFacebookDay == -1 || currentDay != lastFacebookDay)
                            {
                                MetricsManager.LogEvent("PlayedWithFacebook");
                                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("LastFacebookDay", currentDay);
                            }
                        }

                        // Clears swipe input left over from before the state change.
                        SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController.Reset();

                        break;
                    }
                case State.Death:
                case State.Result:
                    {
                        SingletonMonoBehaviour<PickupManager>.Instance.ClearPickups();
                        break;
                    }
                // Deactivating the endless controller's GameObject halts its belt. It comes back
                // on in BeginBossExitTransition when the outro track is placed, and again when
                // Boss ends.
                case State.Boss:
                    {
                        //Stop the Endlesss track belt.
                        endlessTrackController.gameObject.SetActive(false);
                        BossPlayCounterThisRun++;

                        SingletonMonoBehaviour<MiderelController>.Instance.StartBoss();
                        SingletonMonoBehaviour<Scylla>.Instance.StartBossBattle();
                        ActiveTrackController = SingletonMonoBehaviour<Scylla>.Instance.TrackController;

                        SingletonMonoBehaviour<EffectsManager>.Instance.DoEffect("Boss");
                        SingletonMonoBehaviour<TrackTintMgr>.Instance.SetColor(SingletonMonoBehaviour<EffectsManager>.Instance.FindEffectsState("Boss").characterTint, 0);

                        // Unsubscribing before subscribing keeps a single handler even though Boss
                        // can be entered several times in one run.
                        SingletonMonoBehaviour<Scylla>.Instance.OnOutroTrackPlaced -= BeginBossExitTransition;
                        SingletonMonoBehaviour<Scylla>.Instance.OnOutroTrackPlaced += BeginBossExitTransition;

                        break;
                    }
                case State.ExitGame:
                    {
                        BackButtonFN = null;
                        SingletonMonoBehaviour<GameController>.Instance.OfflineIndicatorController.IsInsideDisplayableZone = true;                        

                        // The pending count is set before any delegate runs, so a delegate that
                        // calls back at once decrements from the full count. With no registered
                        // delegates the count is zero, and the next unpaused Update completes the
                        // exit.
                        m_PendingGameExitDelegates = m_GameExitDelegates.Count;
                        
                        for (int i = 0; i < m_GameExitDelegates.Count; ++i)
                        {
                            m_GameExitDelegates[i](() => { m_PendingGameExitDelegates--; });
                        }
						
                        break;
                    }
            }
        }
        // Applied after the state-specific setup, so it sees isTrackIntitialised as it stands at
        // that point.
        Screen.sleepTimeout = GetSleepSettingsForState(pState);

        if (OnDidBeginState != null)
        {
            OnDidBeginState(prevState, pState);
        }
    }

    /// <summary>
    /// Adds a game exit delegate to be called when beginning an exit. Remove using DeRegisterGameExistDelegate
    /// </summary>
    /// <param name="lDelegate"></param>
    public void RegisterGameExitDelegate(GameExitDelegate lDelegate)
    {
        // Duplicates are allowed: a delegate added twice is called twice and must call back twice.
        // DeRegisterGameExistDelegate removes one occurrence per call.
        m_GameExitDelegates.Add(lDelegate);
    }

    /// <summary>
    /// Removes a previously added game exist delegate.
    /// </summary>
    /// <param name="lDelegate"></param>
    public void DeRegisterGameExistDelegate(GameExitDelegate lDelegate)
    {
        m_GameExitDelegates.Remove(lDelegate);
    }

    /// <summary>
    /// A value of -1 means no time scale is saved. ApplicationPauseCallback stores the pre-pause
    /// value here and restores it on resume unless the pause menu takes over.
    /// </summary>
    float m_OldTimeScale = -1;

    /// <summary>
    /// Tears down the ending state. nextState is only looked at when leaving Boss, to keep the HUD
    /// when returning to Endless.
    /// </summary>
    protected void EndState(State endingState, State nextState)
    {
        if (OnWillExitState != null)
        {
            OnWillExitState(endingState, nextState);
        }

        // Top level states        
        {
            switch (endingState)
            {
                case State.Loading:
                    {
                        // Leaving Loading or CloudSyncing starts the same screen fade;
                        // CloudSyncing also hides its sync screen.
                        SingletonMonoBehaviour<UI>.Instance.m_MainFade.FadeScreen(false, Color.black, null, 0.25f, 0.5f);
                        break;
                    }
                case State.CloudSyncing:
                    {
                        SingletonMonoBehaviour<UI>.Instance.m_MainFade.FadeScreen(false, Color.black, null, 0.25f, 0.5f);
                        UISingletonScreen<CloudSynchronisingScreen>.Instance.HideMenu();
                        break;
                    }
                case State.MainMenu:
                    {
                        break;
                    }
                // Leaving Intro always starts Miderel running and starts the zone music and
                // particles, whatever the next state is.
                case State.Intro:
                    {
                        UISingletonScreen<HUDEndlessPage>.Instance.OnIntroCompleted();
                        SingletonMonoBehaviour<MiderelController>.Instance.StartRunning();
                        SingletonMonoBehaviour<ChallengeManager>.Instance.m_CanShowRewards = true;

                        SingletonMonoBehaviour<EffectsManager>.Instance.PlayCurrentEffectMusic();
                        SingletonMonoBehaviour<EffectsManager>.Instance.PlayCurretZoneParticles();
                        break;
                    }
                case State.Endless:
                    {
                        // Another run has ended
                        stats.SaveStats();

                        break;
                    }
                case State.Boss:
                    {
                        // Leaving Boss by any route ends the battle, restarts the endless track
                        // and saves stats. Only a return to Endless keeps the HUD up.
                        SingletonMonoBehaviour<Scylla>.Instance.ExitBossBattle();
                        endlessTrackController.gameObject.SetActive(true);
                        stats.SaveStats();

                        if (nextState != State.Endless)
                        {
                            UISingletonScreen<HUDEndlessPage>.Instance.HideMenu();
                        }

                        break;
                    }
            }
        }

        if (OnDidExitState != null)
        {
            OnDidExitState(endingState, nextState);
        }
    }


    /// <summary>
    /// Called by Scylla when the outro track is placed. Starts the endless track's boss-exit state
    /// at that position with the current endless theme and reactivates the endless track. When that
    /// state reports the boss track offscreen, EndBossExitTransition switches to Endless, which
    /// ends Boss.
    /// </summary>
    void BeginBossExitTransition(Vector3 trackPosition)
    {
        GameController.Instance.endlessTrackController.bossExitState.PushState(trackPosition,
            endlessTrackController.endlessState.currentTheme);

        GameController.Instance.endlessTrackController.gameObject.SetActive(true);

        GameController.Instance.endlessTrackController.bossExitState.OnBossTrackOffscreen -= EndBossExitTransition;
        GameController.Instance.endlessTrackController.bossExitState.OnBossTrackOffscreen += EndBossExitTransition;
    }
    void EndBossExitTransition()
    {
        SetState(State.Endless);
    }

    public void MainMenu(bool pForceReapply)
    {
        SetState(State.MainMenu, pForceReapply);
    }

    //###############################################################
    /// <summary>
    /// Game intro. Actually showing up in the intro sequence. Leads to Endless.
    /// </summary>
    // METHOD:              GameIntro
    //---------------------------------------------------------------
    // PURPOSE:             Everything below GameIntro state.
    //###############################################################
    public void GameIntro()
    {
        SetState(State.Intro);
    }


    public void Death()
    {
        if (state == State.Boss)
        {
            UnityEngine.Debug.LogError("TODO Handle death in the boss");
        }

        SetState(State.Death);
    }

    public void Result()
    {
        SetState(State.Result);
    }

    /// <summary>
    /// Returns to Endless, whose begin step re-runs outfit power setup and resets swipe input.
    /// </summary>
    public void SaveMeResume()
    {
        SetState(State.Endless);
    }

    public void StartCloudSync(ISyncJob lSyncJob)
    {
        MoonBug.Log("[GameController] StartCloudSync");
        // The sync screen is initialised with the job before the state change, because
        // BeginState(CloudSyncing) shows that screen.
        UISingletonScreen<CloudSynchronisingScreen>.Instance.InitialiseWithState(lSyncJob);
        SetState(State.CloudSyncing);
    }

    /// <summary>
    /// End a cloud sync state with no human interaction.
    /// </summary>
    public void EndCloudSync()
    {
        MoonBug.Log("[GameController] StartCloudSync");
        // MainMenu is entered first, and its EndState hides the sync screen; only then is the UI's
        // end callback invoked.
        SetState(State.MainMenu);
        SingletonMonoBehaviour<UI>.Instance.CloudSyncingEndCallback();
    }

    public void StartEndless()
    {
        MoonBug.Log("[GameController] StartEndless");
        SetState(State.Endless);
    }

    public void StartBoss()
    {
        MoonBug.Log("[GameController] StartBoss");
        SetState(State.Boss);
    }
    #endregion

    #region MoonBug
    void AddMoonBugFuncs()
    {
        ToggleDebugStart(true);
    }
    #endregion

    private void ToggleDebugStart()
    {
        ToggleDebugStart(false);
    }


    /// <summary>
    /// Called with true from AddMoonBugFuncs, which changes nothing. With false, the first call
    /// enables debug start at the current mode. Later calls step through DebugStartMode, and
    /// stepping past the last value wraps to the first and disables debug start; with three modes,
    /// mode 2 goes to 0 with debug start off.
    /// </summary>
    private void ToggleDebugStart(bool setup)
    {
        if (!setup)
        {
            if (!debugStartModeEnabled)
            {
                debugStartModeEnabled = true;
            }
            else
            {
                int currentMode = (int)debugStartMode;

                currentMode = currentMode + 1;

                if (currentMode >= Enum.GetValues(typeof(EndlessState.DebugStartMode)).Length)
                {
                    currentMode = 0;
                    debugStartModeEnabled = false;
                }

                debugStartMode = ((EndlessState.DebugStartMode)currentMode);
            }
            
            MoonBug.RemoveFunction(this.moonbugToggleDebugStartFuncId);
        }
    }

    #region Debug

    /// <summary>
    /// Shared state for the debug window. ToggleDebugWindow flips show, and the Close button in
    /// DrawWindow clears it.
    /// </summary>
    private class DebugWin
    {
        public Rect window;
        public bool show;
    }

    static DebugWin debugProps = new DebugWin();
    #endregion

    /// <summary>
    /// Fails validation when no theme package set is assigned; otherwise hands off to the set's own
    /// validation.
    /// </summary>
    public void RunValidation()
    {
        if (themePackageSet == null)
        {
            throw new ValidationException("Expected a ThemePackage set", gameObject, null);
        }

        themePackageSet.RunValidation();
    }

    /// <summary>
    /// Unity's object truthiness skips a model that is already destroyed. The field keeps its
    /// reference until the next MainMenu entry overwrites it.
    /// </summary>
    public void DestroyIntroModel()
    {
        if (introModel)
        {
            Destroy(introModel.gameObject);
        }
    }

    /// <summary>
    /// Seeds Unity's random generator from the millisecond part of the current time and pushes the
    /// gizmo flag to the track helper. It also registers a MoonBug function that throws a test
    /// exception and installs ApplicationPauseCallback as the pause callback.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        // Initializa random seed
        UnityEngine.Random.seed = DateTime.Now.Millisecond;

        TrackSystemHelper.hideTrackGizmos = hideTrackGizmos;

        MoonBug.ExceptionPopup(false);
        UnityEngine.Debug.Log("Cheats Inactive");
        MoonBug.AddFunction(-1, "Test Unity Exceptions Log", delegate ()
        {
            throw new System.Exception("Test Unity Exception");
        });

        BackButtonEnabled = true;

        m_PauseCallback = new PauseDelegate(ApplicationPauseCallback);
    }

    /// <summary>
    /// Order matters here. Stats and the tutorial flag are loaded before SetState(Loading) and
    /// LoadAll. The reconnect handler and offline indicator exist before loading starts, so a
    /// reconnect during loading is still recorded for Update.
    /// </summary>
    public void Start()
    {
        // Disable debug start on startup.
        if (debugStartModeEnabled)
        {
            // Debug start set in the Inspector is cleared at startup, so it is enabled at runtime
            // only through ToggleDebugStart.
            debugStartModeEnabled = false;
        }

        //Set AssetBundleManager logging to use Moonbug
        SingletonMonoBehaviour<AssetBundleManager>.Instance.logHandler = new MoonBugLogHandler();
        SingletonMonoBehaviour<AssetBundleManager>.Instance.logMode = AssetBundleManager.LogMode.JustErrors;

        int memory = PlayerPrefs.GetInt("PreAllocated.Megabytes", 0);
        MoonBug.ApplicationData(2, "Pre-Allocated MB: " + memory);  // Shows at the bottom of the Moonbug log viewer

        AddMoonBugFuncs();

        // Forces a begin of the Null state, so the state events fire and the sleep timeout is set
        // before loading begins.
        SetState(State.Null, true);

        Time.timeScale = 1;

        SingletonMonoBehaviour<CameraController>.Instance.focusTransform = SingletonMonoBehaviour<MiderelController>.Instance.m_MiderelTransformRoot;
        
        // Check the FirstPlayData; if it's not there, it is the first time the game has been played
        long lFirstPlayed = 0L;
        // A missing "FirstPlayedDate" is set to the current epoch time through the cloud setter.
        // An existing local value that the cloud document lacks is copied to the cloud unchanged.
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting("FirstPlayedDate", out lFirstPlayed))
        {
            MoonBug.Log(string.Format("Day 1 Offer - FirstPlayedDate {0}", DateTime.Now.ToShortTimeString()));
            long aTimeNow = FuzzNetTime.DateTimeToEpoch(DateTime.Now);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("FirstPlayedDate", aTimeNow);
            //save this setting back to the cloud (including its creation date)
        }
        else
        {
            //Hack to add this late as a User Setting to existing USOs
            if (!SingletonMonoBehaviour<User>.Instance.IsKeyInCloudDocument("FirstPlayedDate"))
            {
                long lCurrentValue;
                SingletonMonoBehaviour<User>.Instance.GetSetting("FirstPlayedDate", out lCurrentValue);
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("FirstPlayedDate", lCurrentValue);
            }
        }

        stats.LoadStats();

        if (!SingletonMonoBehaviour<User>.Instance.GetSetting("TutorialComplete", out _tutorialComplete))
        {
            _tutorialComplete = false;
        }

        UnityEngine.Debug.Log("Loaded Tutorial Complete state: " + (_tutorialComplete ? "true" : "false"));

        // Primes the store with no FuzzNetter. Network refreshes come later through the
        // connection-up tasks in Update.
        UpdateStoreData(true);

        StartCoroutine(UpdatePushNotificaitonRegistration());

        // A reconnect only marks the tasks as pending; Update runs them later, in an allowed state
        // and no more than once per 900 seconds.
        ConnectivityMonitor.Primary.OnConnectionUp += ((BasicFuzzNetter fuzznet) => { m_ConnectionUpTasksPending = true; });

        ConnectivityMonitor.Primary.OnConnectionDown += (BasicFuzzNetter fuzzNetter) => { };

        OfflineIndicatorController = new ConnectivityMonitor.IndicatorController(ConnectivityMonitor.Primary); //We've moved the cache onto the FuzzNetter so we need to remember to recreate this if the network is ever swapped out
        OfflineIndicatorController.OnDisplayStatusChange += OnConnectivityStatusDisplayChange;

        SingletonMonoBehaviour<UI>.Instance.BeginGame();

        // Begin the main bootstrap
        SetState(State.Loading);
                
        StartCoroutine(LoadAll());

        SingletonMonoBehaviour<LocalisationManager>.Instance.LoadLanguageCallback = LoadLocalisationMetric;
        SingletonMonoBehaviour<LocalisationManager>.Instance.Init();

        SingletonMonoBehaviour<User>.Instance.OnCloudDataDownloaded += OnCloudDataDownloaded;

        SingletonMonoBehaviour<MessageManager>.Instance.SetTutorialComplete(tutorialComplete);

        bool lHackEnabled = false;

        // Reads the "FuzzyLogic" user setting. When true, MoonBug is set to supervised; otherwise
        // it is set to unsupervised and this object's MoonBug component is disabled.
        SingletonMonoBehaviour<User>.Instance.GetSetting("FuzzyLogic", out lHackEnabled);

        if (lHackEnabled)
        {
            MoonBug.State(MoonBug.eBehaviors.supervised);
            MoonBug.ApplicationData(2, "Cheats Inactive");
        }
        else
        {
            UnityEngine.Debug.Log("Cheats Inactive");
            MoonBug.State(MoonBug.eBehaviors.unsupervised);
            MoonBug bug = GetComponent<MoonBug>();
            if (bug != null)
            {
                bug.enabled = false;
            }
        }
    }

    /// <summary>
    /// Forced calls pass a null FuzzNetter to the cache manager, and others pass the default one.
    /// The result is handled in OnStoreDataCacheManagerReady.
    /// </summary>
    public void UpdateStoreData(bool lForceLocalCache = false)
    {
        EvneDor.Store.Core.StoreDataCacheManager.GetCachedStoreData(lForceLocalCache ? null : fuzzNetter,
            new Action<EvneDor.Store.Core.GetStoreFrontsResponse>(OnStoreDataCacheManagerReady));     
    }

    /// <summary>
    /// Loads in a fixed sequence: show the loading screen, wait one frame, wait for performance
    /// detection, then load the track with progress on the loading screen. After two more frames it
    /// downloads missing themes if online and boots the trolley, then the character. MainMenu is
    /// entered from an asset load callback.
    /// </summary>
    private IEnumerator LoadAll()
    {
        UISingletonScreen<LoadingScreen>.Instance.ShowMenu();
        UISingletonScreen<LoadingScreen>.Instance.ResetLoadingProgress();

        // Waits at least one frame so the loading screen shown above is rendered before the heavy
        // work begins.
        int startFrame = Time.frameCount;
        while (Time.frameCount - startFrame < 1)
        {
            yield return null;
        }

        Stopwatch overall = new Stopwatch();
        overall.Start();

        SingletonMonoBehaviour<PerformanceDetector>.Instance.calculatePerformanceLevel();

        while (SingletonMonoBehaviour<PerformanceDetector>.Instance.isComplete == false)
        {
            yield return null;
        }

        UnityEngine.Debug.Log("[TrackBuilder] Performance detector took: " + overall.Elapsed.TotalSeconds);

        IEnumerator job = LoadTrack(GetActiveThemePackage(), false, new YieldTimer(yieldTime), null, 
            (float progress) => { UISingletonScreen<LoadingScreen>.Instance.SetLoadingProgress(progress); });

        while (job.MoveNext())
        {
            yield return job.Current;
        }

        // HACK: Need to wait two frames before firstSpawn can set. There's a bad order of execution bug when we destroy startline that leaves a track behind :(
        for (int i = 0; i < 2; ++i)
        {
            yield return null;
        }

        // Download all other required textures
        bool secondaryDownloadPending = SingletonMonoBehaviour<ThemeManager>.Instance.GetThemesToDownload().Length > 0
            && Application.internetReachability != NetworkReachability.NotReachable;

        if (secondaryDownloadPending)
        {
            job = new DownloadThemesOperation(false);
            while (job.MoveNext())
            {
                yield return job.Current;
            }
        }

        // Log all of the bundle states
        SingletonMonoBehaviour<ThemeManager>.Instance.LogBundleStates();

        // Character setup
        SingletonMonoBehaviour<TrolleyManager>.Instance.BootTrolley();

        // Character setup, includes trolley
        SingletonMonoBehaviour<CharacterManager>.Instance.BootCharacter();

        // The callback clears every screen from the UI stack, enters MainMenu and clears
        // isLoading, and only then turns on the offline indicator. When this happens depends on
        // the AssetBundleManager completing this request.
        SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetAsync(null, null, null, 1, (AssetBundleLoadedArgs args) =>
        {
            GC.Collect();
            while (UIScreen.TopScreen != null)
            {
                UIScreen.TopScreen.HideMenu();
            }

            SetState(State.MainMenu);

            isLoading = false;
            SingletonMonoBehaviour<UI>.Instance.LoadingEndCallback();       
            
            SingletonMonoBehaviour<GameController>.Instance.OfflineIndicatorController.IsInsideDisplayableZone = true; //If we're good to go, then we're officially live.
        });
    }

    /// <summary>
    /// Splits progress into five equal bands: theme bundles report (0 + p)/5, bundle assets (1 +
    /// p)/5, track build (2 + p)/5 and boss load (3 + p)/5. It then reports 0.8 after all jobs and
    /// 1 after shader warmup. A track build at p = 0.5 reports (2 + 0.5)/5 = 0.5; unloading themes
    /// reports nothing.
    /// </summary>
    private IEnumerator LoadTrack(GameThemePackage pGameThemePackageToLoad, bool pForceTutorial, YieldTimer pTimer, Action pOnEndlessTrackReady, Action<float> pOnProgressReport = null)
    {
        isLoading = true;

        if (pOnProgressReport != null)
        {
            pOnProgressReport(0f);
        }

        int frameStart = Time.frameCount;

        Stopwatch overall = new Stopwatch();
        Stopwatch processing = new Stopwatch();

        overall.Start();

        // Theme bundle work needs the asset bundle manifest, so loading polls once per frame until
        // it exists.
        while(SingletonMonoBehaviour<AssetBundleManager>.Instance.AssetBundleManifestObject == null)
        {
            yield return null;
        }

        // Initialise theme manager
        SingletonMonoBehaviour<ThemeManager>.Instance.Initialise(GetActiveThemePackage().GetAllThemes().ToArray(), GetActiveThemePackage().themeAssetBundleData);

        // Determine the theme to load
        EndlessThemeDescriptor startThemeDescriptor;
        EndlessState.TryGetSavedTheme(GetActiveThemePackage().endlessThemePackage, out startThemeDescriptor);

        // Enforce availability of themes from bundles
        if (!SingletonMonoBehaviour<ThemeManager>.Instance.IsThemeDescriptorAvailable(startThemeDescriptor))
        {
            UnityEngine.Debug.Log("[TrackBuilder] Default theme chosen as previous theme's assets are not downloaded:" + startThemeDescriptor.GetThemeContext(GetActiveThemePackage().endlessThemePackage));
            startThemeDescriptor = EndlessState.GetDefaultThemeDescriptor();
        }
        
        // Save the theme
        EndlessState.SaveTheme(startThemeDescriptor);
        
        // Load and cache the startScene
        List<IEnumerator> jobs = new List<IEnumerator>();
        // Pump the currently loaded theme and the next theme to prevent memory starvation
        List<string> LoadThemes;
        ThemeManager.GetThemesToLoad(startThemeDescriptor, GetActiveThemePackage().endlessThemePackage, out LoadThemes);
        
        // Loading theme async bundles
        IEnumerator jobEnumerator = SingletonMonoBehaviour<ThemeManager>.Instance.LoadThemeBundles(LoadThemes.ToArray(), 2, (lProgress) => {
            if (pOnProgressReport != null)
            {
                pOnProgressReport((0 + lProgress) / 5f);
            }
        });

        jobs.Add(jobEnumerator);

        // Loading theme async assets bundles
        jobEnumerator = SingletonMonoBehaviour<ThemeManager>.Instance.LoadThemeBundleAssets(LoadThemes.ToArray(), 2, -1, (lProgress) => {
            if (pOnProgressReport != null)
            {
                pOnProgressReport((1f + lProgress) / 5f);
            }
        });


        jobs.Add(jobEnumerator);

        // Unload the incompatible themes
        jobEnumerator = SingletonMonoBehaviour<ThemeManager>.Instance.UnloadThemeBundles(LoadThemes.ToArray());
        jobs.Add(jobEnumerator);

        // Load the track
        endlessTrackController = EndlessTrackController.Create(endlessTrackControllerData);

        endlessTrackController.transform.position = new Vector3(0, 0, endlessTrackOffsetZ);
        jobEnumerator = endlessTrackController.Build(pGameThemePackageToLoad.endlessThemePackage, startThemeDescriptor, decorationLevel, pTimer, (float progress) => {
            if (pOnProgressReport != null)
            {
                pOnProgressReport((2f + progress)/5f);
            }
        });
        jobs.Add(jobEnumerator);

        // Pre-initialise the Boss track scene for a snappy boss starter
        jobEnumerator = SingletonMonoBehaviour<Scylla>.Instance.Load(pGameThemePackageToLoad.bossThemePackage, decorationLevel, pTimer, (float progress) => {
            if (pOnProgressReport != null)
            {
                pOnProgressReport((3f + progress) / 5f);
            }
        });
        jobs.Add(jobEnumerator);

        // Process the jobs queue. Note that we're processing nested coroutines here
        for (int i = 0; i < jobs.Count; ++i)
        {
            // This was surprisingly accurate for load start here (within 25ms of a 900ms load).
            // Time.realtimeSinceStartup is the only thing available for multithreaded use.
            float jobTimeStart = Time.realtimeSinceStartup;
            processing.Start();
            while (jobs[i].MoveNext())
            {
                {
                    processing.Stop();
                    yield return jobs[i].Current;
                    processing.Start();
                    pTimer.ResumedFromYield();
                }
            }
        }

        if (pOnProgressReport != null)
        {
            pOnProgressReport(0.8f);
        }

        m_WarmupShaders.WarmUp();

        if (pOnProgressReport != null)
        {
            pOnProgressReport(1f);
        }

        if (pOnEndlessTrackReady != null)
        {
            pOnEndlessTrackReady();
        }
    }

    /// <summary>
    /// Steps the ThemeManager download once per frame, yielding null rather than its values, and
    /// forwards its progress. On error it shows a localised message and waits for dismissal.
    /// lOnProgressReport is called unchecked, so callers must supply it, and lOnFinished runs even
    /// when nothing needed downloading.
    /// </summary>
    public IEnumerator DownloadThemes(Action<float> lOnProgressReport, Action lOnFinished)
    {
        // Download all other required textures
        string[] themesToDownload = SingletonMonoBehaviour<ThemeManager>.Instance.GetThemesToDownload();
        if (themesToDownload.Length > 0)
        {
            bool lError = false;

            IEnumerator lDownloadThemesEnumerator = SingletonMonoBehaviour<ThemeManager>.Instance.DownloadThemes(lProgress => { lOnProgressReport(lProgress); }, () => { lError = true; });

            while (lDownloadThemesEnumerator.MoveNext())
            {
                yield return null;
            }

            if (lError)
            {
                bool lMessageDismissed = false;
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error)
                    , SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.DownloadingExtraDataFailed)
                    , () => { lMessageDismissed = true; });

                while (!lMessageDismissed)
                {
                    yield return null;
                }
            }
        }

        if (lOnFinished != null)
        {
            lOnFinished();
        }
    }

    public ITrackController ActiveTrackController { get; private set; }

    /// <summary>
    /// State logic runs only while time scale is above zero, so a frozen time scale also stalls the
    /// MainMenu pool job and the exit countdown. Connection tasks and the back button are handled
    /// regardless.
    /// </summary>
    void Update()
    {
        gameStateAge += Time.unscaledDeltaTime;

        // Don't update game state if paused
        if (UnityEngine.Time.timeScale > 0f)
        {
            // Update the game state
            switch (m_GameState)
            {
                case State.Loading:
                    {
                        break;
                    }
                case State.MainMenu:
                    {
                        // Each MainMenu frame steps the pool job once; when it finishes, the field
                        // is cleared and sleep returns to the system setting. If MainMenu is left
                        // first, the job stays pending for FinishTrackInitialiser.
                        if(trackInitialiser != null && !trackInitialiser.MoveNext())
                        {
                            trackInitialiser = null;
                            UnityEngine.Screen.sleepTimeout = SleepTimeout.SystemSetting;
                        }
                        break;
                    }
                case State.Intro:
                    {
                        break;
                    }
                case State.Endless:
                    {
                        // The intro root hides once Miderel's front passes 100 units beyond the track
                        // offset; with the default of -40, that is z > 60.
                        if (introRoot.activeSelf)
                        {
                            if (SingletonMonoBehaviour<MiderelController>.Instance.GetMiderelCollisionFront().z > endlessTrackOffsetZ + 100)
                            {
                                introRoot.SetActive(false);
                            }
                        }

                        SingletonMonoBehaviour<CameraController>.Instance.trackCurveAnimator.AddDistance(SingletonMonoBehaviour<MiderelController>.Instance.CurrentVelocityDelta, SingletonMonoBehaviour<EffectsManager>.Instance.GetMaxDrawDistance());

                        SingletonMonoBehaviour<MiderelController>.Instance.TargetVelocity = endlessTrackController.GetMiderelTargetVelocity();

                        // Distance stats accumulate only while tutorialComplete reads true, which
                        // includes any time debug start is enabled.
                        if (tutorialComplete)
                        {
                            stats.endlessDistanceSinceTutorial += SingletonMonoBehaviour<MiderelController>.Instance.CurrentVelocityDelta;

                            if (endlessTrackController.currentNode)
                            {
                                lastEndlessTheme = ((EndlessTrackNodeData)endlessTrackController.currentNode.userData).themeDescriptor;
                            }

                            // Transition themes hold distanceInTheme at zero, so it measures
                            // distance since the last transition. For example, a velocity delta of
                            // 2 with DistanceScale 0.5 adds 1 per frame in a normal theme.
                            if (lastEndlessTheme.isTransition)
                            {
                                stats.distanceInTheme = 0;
                            }
                            else
                            {
                                stats.distanceInTheme += SingletonMonoBehaviour<MiderelController>.Instance.CurrentVelocityDelta * SingletonMonoBehaviour<MiderelController>.Instance.DistanceScale;
                            }
                        }

                        break;
                    }
                case State.ExitGame:
                {
                    // ExitGame is ended by entering MainMenu before the stored completion action
                    // runs.
                    if (m_PendingGameExitDelegates == 0)
                    {
                        SetState(State.MainMenu);
                        m_ExitGameCompleteAction();
                    }
                    break;
                }
            }
        }

		if (m_ConnectionUpTasksPending)
		{
            //We only want to do these heavier connectivity tasks during the gameloop if we really have to, which means that if we've re-established a connection a little band aid this for 15 minutes.
            //On the flip-side, given that we try and re-establish if necessary semi-regularly, this shouldn't be ar amount of time to wait.
            //Pushing this to 15 minutes because we're now caching the translation so we don't want to be pulling it down from the cloud every time.
            if (m_LastConnectionUpTasksRan + 900 <Time.realtimeSinceStartup)
            {
                if (state == State.Loading || state == State.MainMenu || state == State.Result)
                {
                    MoonBug.Log("[GameController] OnConnectionUp updating store and push notifications");
                    StartCoroutine(UpdatePushNotificaitonRegistration());
                    UpdateStoreData(false); //Fire off a non-forced update to get the cache cycling. Try again the next time the connection comes online.

                    m_LastConnectionUpTasksRan = Time.realtimeSinceStartup; 
                    m_ConnectionUpTasksPending = false;
                }
            }
		}


        // Back Button

        if (BackButtonEnabled && Input.GetKeyUp(KeyCode.Escape) && BackButtonFN != null)
        {
            BackButtonFN();
        }
    }

    /// <summary>
    /// Consumes a request from ResetLaneItemsNextFixedUpdate at most once per physics step. If no
    /// track controller is active yet, the request stays pending.
    /// </summary>
    public void FixedUpdate()
    {
        if (resetLaneItemsPending && ActiveTrackController != null)
        {
            resetLaneItemsPending = false;
            ActiveTrackController.ResetLaneItems();
        }
    }

    /// <summary>
    /// Gameplay and loading states keep the screen awake. Null, CloudSyncing, MainMenu and ExitGame
    /// use the system setting only once the track pools are initialised, so the device stays awake
    /// while MainMenu is still building them.
    /// </summary>
    public int GetSleepSettingsForState(State pState)
    {
        // Sleep the device
        switch (pState)
        {
            // Process back as normal
            case State.Loading:
            case State.Intro:
            case State.Endless:
            case State.Boss:
            case State.Death:
            case State.Result:
            {
                return SleepTimeout.NeverSleep;
            }
            default:
            {
                if (isTrackIntitialised)
                {
                    return SleepTimeout.SystemSetting;
                }
                else
                {
                    return SleepTimeout.NeverSleep;
                }
            }
        }
    }
    
    /// <summary>
    /// True once the track object pools have been fully initialised.
    /// False otherwise.
    /// </summary>
    public bool isTrackIntitialised { get; private set; }

    /// <summary>
    /// Gaining focus means not paused, so the focus flag is inverted and handled as a pause
    /// notification. When both Unity messages arrive for one switch, m_Paused collapses the
    /// duplicate.
    /// </summary>
    void OnApplicationFocus(bool lPause)
    {
        OnApplicationPause(!lPause);
    }
    
    /// <summary>
    /// Pause notifications always pass through, but resumes are ignored while a takeover advert is
    /// active. m_Paused therefore stays true, so the next resume after the advert still fires. The
    /// skip flag is cleared on every resume, even an ignored one.
    /// </summary>
    void OnApplicationPause(bool lPause)
    {
        // Don't resume while a takeover advert is showing.
		if (lPause || !SingletonMonoBehaviour<MiderelAdverts>.Instance.isTakeoverAdActive)
		{
			UnityEngine.Debug.Log ("[pause] OnApplicationPause " + lPause.ToString ());

			if (m_Paused != lPause)
			{
				UnityEngine.Debug.Log ("[pause] OnApplicationPuase - pause flip passed");
				m_Paused = lPause;

				if (m_PauseCallback != null) 
				{
					UnityEngine.Debug.Log ("[pause] OnApplicationPause - pause callback found");
					m_PauseCallback (m_Paused);
				}
			}
		}

        if (!lPause)
        {
            m_SkipPauseOnNextResume = false;
        }
    }

    /// <summary>
    /// Stays set only until the next resume notification, which clears it after the pause callback
    /// has used it.
    /// </summary>
    public void SkipPauseOnNextResume(bool lSkip)
    {
        m_SkipPauseOnNextResume = lSkip;
    }
	
	/// <summary>
	/// m_OldTimeScale is only captured when it holds -1, so repeated pauses keep the first saved
	/// value. Time is frozen only in Endless while Miderel is neither Asleep nor Damaged.
	/// </summary>
	void ApplicationPauseCallback ( bool lPause )
	{
        //Note: IF YOU ADD ANYTHING HERE REMEMBER TO LOOK UP THE DEFAULT CONFIGURATION OF THE MiderelShopAndPauseScreen LOCATED WITHIN THE UIScreenSet.prefab
		if (lPause) 
		{
			m_SystemTime = System.DateTime.Now;
			// Stats are saved on pause only once the game has left the Null state.
			if (this.state != State.Null)
			{
				this.stats.SaveStats ();
			}

			if (m_OldTimeScale < 0) 
			{
				m_OldTimeScale = Time.timeScale;
			}
			UnityEngine.Debug.Log ("[pause] PAUSE: m_OldTimeScale = " + m_OldTimeScale);

			if (m_SkipPauseOnNextResume == false)
			{
				// Only pause if we're auto playing in endless mode
				if (this.state == State.Endless && 
				    SingletonMonoBehaviour<MiderelController>.Instance.MiderelState != MiderelController.eState.Asleep &&
                    SingletonMonoBehaviour<MiderelController>.Instance.MiderelState != MiderelController.eState.Damaged)
				{
					Time.timeScale = 0;
				}
			}
		} 
		else 
		{
			// Every resume resets RunCount to zero, whatever the state.
			RunCount = 0;
			UnityEngine.Debug.Log ( string.Format("[pause] System Resume Delay = {0} Minutes", System.DateTime.Now.Subtract(m_SystemTime).TotalMinutes.ToString() ));
            UnityEngine.Debug.Log("[pause][HACK] Skip flag state: " + m_SkipPauseOnNextResume);

            bool lPauseMenuShown = false;

            if (!m_SkipPauseOnNextResume)
            {
                // The pause menu is offered on resume in Endless or Boss when the skip flag is
                // clear, Miderel is neither Asleep nor Damaged, and no theme load blocks it. It
                // counts as shown even if it was already on the stack.
                if (state == State.Endless || state == State.Boss)
                {
                    if (SingletonMonoBehaviour<MiderelController>.Instance.MiderelState != MiderelController.eState.Asleep
                        && SingletonMonoBehaviour<MiderelController>.Instance.MiderelState != MiderelController.eState.Damaged)
                    {
                        if (endlessTrackController == null || endlessTrackController.themeLoadState == null || endlessTrackController.themeLoadState.isPauseScreenBlocked == false)
                        {
                            // NB: Pause screen is defined to persist between central screens
                            if (!UIScreen.IsScreenInStack(UISingletonScreen<PauseMenu>.Instance))
                            {
                                UISingletonScreen<PauseMenu>.Instance.ShowMenu();
                            }
                            lPauseMenuShown = true;
                        }
                    }
                }
            }

            // When the pause menu takes over, the saved time scale stays in m_OldTimeScale and
            // time is not restored here.
            if (!lPauseMenuShown && m_OldTimeScale >= 0)
            {
                Time.timeScale = m_OldTimeScale;
                UnityEngine.Debug.Log("[pause] UNPAUSE ApplicationPauseCallback OldTimeScale = " + m_OldTimeScale);
                m_OldTimeScale = -1;
            }
			UnityEngine.Debug.Log ("[pause] UNPAUSE ApplicationPauseCallback TimeScale = " + Time.timeScale);
		}
	}

    void ToggleDebugWindow()
    {
        debugProps.show = !debugProps.show;
    }

    /// <summary>
    /// Names the two special Screen.sleepTimeout values and otherwise prints the value as seconds,
    /// then shows the target frame rate. GUI.DragWindow lets the whole window be dragged.
    /// </summary>
    void DrawWindow(int pWindowId)
    {
        string debugSleepTimeoutString;

        switch (Screen.sleepTimeout)
        {
            case SleepTimeout.NeverSleep:
                {
                    debugSleepTimeoutString = "NeverSleep";
                    break;
                }
            case SleepTimeout.SystemSetting:
                {
                    debugSleepTimeoutString = "SystemSetting";
                    break;
                }
            default:
                {
                    debugSleepTimeoutString = Screen.sleepTimeout + " secs";
                    break;
                }
        }

        GUILayout.Label(string.Format("Sleep timer: {0}", debugSleepTimeoutString));
        GUILayout.Label(string.Format("Target FPS: {0}", Application.targetFrameRate));
        GUILayout.Space(4);

        if (GUILayout.Button("Close"))
        {
            debugProps.show = false;
        }

        GUI.DragWindow();
    }

    private void OnTrackScenesLoaded()
    {
        UnityEngine.Debug.Log("[TrackBuilder] Track scenes loaded");
    }
 
	public void LoadLocalisationMetric()
	{   
		// Invoke finds the target by method name, so renaming LoadLocalisationInvoke stops this
		// one-second delayed metric.
		Invoke("LoadLocalisationInvoke", 1.0f);
	}
 
	public void LoadLocalisationInvoke()
	{
        MetricsManager.LogEventWithParameters("Loaded Localisation"
            , new Dictionary<string, string> { {"Locale", SingletonMonoBehaviour<LocalisationManager>.Instance.CurrentLanguage } });
	}
    
    /// <summary>
    /// Call when you want to check if we should be doing a Cloud Leaderboard Set this frame.
    /// </summary>
	public void CheckCollectLeaderboard()
	{
	}




    /// <summary>
    /// Each store front is encrypted before StoreManager receives the array. A null response or
    /// null array passes null to Init, and an empty array is passed through as is.
    /// </summary>
    public void OnStoreDataCacheManagerReady(EvneDor.Store.Core.GetStoreFrontsResponse response)
    {
        if (response != null && response.StoreFronts != null && response.StoreFronts.Length > 0)
        {            
            foreach (var storeFront in response.StoreFronts)
            {
                storeFront.Encrypt();
            }
        }

        StoreManager.Instance.Init(response != null ? response.StoreFronts : null);
    }

    /// <summary>
    /// Connectivity manager is handling a status change
    /// </summary>
    /// <param name="showOfflineIndicator">True if network connection is not available</param>
    public void OnConnectivityStatusDisplayChange(bool showOfflineIndicator)
    {
    }

    /// <summary>
    /// Waits waitTime seconds, then registers with the default FuzzNetter and the two-letter
    /// language code, or unregisters when the user has disabled notifications. Reading
    /// UserNotificationsEnabled here loads that setting on first use.
    /// </summary>
    public IEnumerator UpdatePushNotificaitonRegistration(float waitTime = 0)
    {
        yield return new WaitForSeconds(waitTime);

        if (UserNotificationsEnabled)
        {
            SingletonMonoBehaviour<MiderelNotificationMgr>.Instance.RegisterForNotifications(GameController.Instance.fuzzNetter, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisationAs2CharCode());
        }
        else 
        {
            SingletonMonoBehaviour<MiderelNotificationMgr>.Instance.UnregisterForNotifications();
        }
    }

    private void OnCloudDataDownloaded()
    {
        // Cloud data may change the tutorial flag, so it is read again into the backing field; a
        // missing setting means not complete.
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting("TutorialComplete", out _tutorialComplete))
        {
            _tutorialComplete = false;
        }
    }

    #region Bonus

    [Serializable]
    public class DailyBonusRewards
    {
        /// <summary>
        /// Pairs a quantity with a reward type; dailyRewards holds five entries by default.
        /// </summary>
        public enum ERewardType
        {
            kRewardCoins,
            kRewardSuperMysteryBox
        }

        public int quantity;
        public ERewardType rewardType;
    }

    public int dailyVideoGemRewards = 1;
    [Header("~ Bonus ~")]
    public DailyBonusRewards[] dailyRewards = new DailyBonusRewards[5];

    #endregion

    private float m_LastConnectionUpTasksRan = -86400;  //...One day ago
    private bool m_ConnectionUpTasksPending = false;

    /// <summary>
    /// Raises OnRunWillEnd before saving stats and clearing the boss counter and run flag, so
    /// listeners still see this run's values.
    /// </summary>
    public void RunEnd()
    {
        if (OnRunWillEnd != null)
        {
            OnRunWillEnd();
        }

        stats.SaveStats();

        BossPlayCounterThisRun = 0;
        m_IsRunActive = false;
    }

    public void BeginExitGame(Action OnExitGameReady)
    {
        MoonBug.Log("[GameController] ExitGame");
        // The completion action is stored before the state change because Update invokes it as
        // soon as every exit delegate has called back, which can be the very next frame.
        m_ExitGameCompleteAction = OnExitGameReady;
        SetState(State.ExitGame);
    }



    #region Hide items
    [Header("~ Hide items ~")]
    public float hideRangeStart = 10f;
    public float hideRangeTarget = 50f;
    public float hideRangeVelocity = 25f;
    #endregion

    public void ResetTutorial()
    {
        // The setter writes the cloud flag only if it was set, but both distances are zeroed and
        // saved every time.
        tutorialComplete = false;

        stats.distanceInTheme = 0;
        stats.endlessDistanceSinceTutorial = 0;

        stats.SaveStats();
    }
    /// <summary>
    /// Issues a delayed reset of the active track controller's lane items, performed from within the physics loop.
    /// </summary>
    public void ResetLaneItemsNextFixedUpdate()
    {
        resetLaneItemsPending = true;
    }
    bool resetLaneItemsPending = false;

    /// <summary>
    /// Pending pool job. It is set on entering MainMenu before the pools are ready, stepped by
    /// Update and drained by FinishTrackInitialiser, and it is null once finished.
    /// </summary>
    IEnumerator trackInitialiser;
    /// <summary>
    /// Budget of the current pool job; FinishTrackInitialiser changes it through maxProcessTime.
    /// </summary>
    YieldTimer trackYieldTimer;

    // Enumerates the current average startup progress of the track objects:
    public float trackInitialiserProgress { get; private set; }
    
    /// <summary>
    /// Enumeration job that completes to a fully initialised set of track objects
    /// </summary>
    public IEnumerator CreateTrackObjectPools(EndlessThemeDescriptor pThemeDescriptor)
    {
        if (!isTrackIntitialised)
        {
            trackInitialiserProgress = 0f;
            
            // Starts the pool job with a 1/120 s budget, which FinishTrackInitialiser later
            // replaces.
            trackYieldTimer = new YieldTimer(1 / 120f);

            IEnumerator job = endlessTrackController.UpdatePoolsForTheme(pThemeDescriptor, true, trackYieldTimer, (float progress) => {
                // Progress is expected only to rise; a drop is logged but still recorded.
                if (progress < trackInitialiserProgress)
                {
                    UnityEngine.Debug.LogError("[Track] Sanity check failed - did not expect progress report to go backwards! Delta: " + (progress - trackInitialiserProgress));
                }

                trackInitialiserProgress = progress; 
            });
            
            while (job.MoveNext())
            {
                yield return job.Current;
            }
        }
    }

    // Convenience function to complete anything but enough initialisation to run
    public IEnumerator FinishTrackInitialiser(float YieldTime, Action<float> OnProgress = null)
    {
        // Re-normalises the remaining work to the range 0 to 1 from wherever it started, and runs
        // the remaining steps under the given budget. If progress was 0.4 when called and is now
        // 0.7, it reports (0.7 - 0.4)/(1 - 0.4) = 0.5. The field is cleared at the end even if it
        // was already null.
        if (trackYieldTimer != null)
        {
            trackYieldTimer.maxProcessTime = YieldTime;
        }

        float startProgress = trackInitialiserProgress;

        float sanityProgress = 0f;

        while (trackInitialiser != null && trackInitialiser.MoveNext())
        {
            float totalProgress = (trackInitialiserProgress - startProgress) / (1f - startProgress);
            
            if (totalProgress < sanityProgress)
            {
                UnityEngine.Debug.LogError("Expected total progress to only increase, but it decreased:" + (totalProgress - sanityProgress));
            }
            sanityProgress = totalProgress;

            if (OnProgress != null)
            {
                OnProgress(totalProgress);
            }
            
            yield return this.trackInitialiser.Current;
        }
                
        trackInitialiser = null;
    }

    // Convenience function to complete initialisation 
    public IEnumerator PrepareTrackForEndless(Action OnComplete = null, Action<float> OnProgress = null)
    {
        // We don't want the device to sleep while fine trackInitialiser is running
        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Maps two phases onto the door: finishing the pool job gives 0.01 + 0.5 × p, and pool
        // object setup gives 0.5 + 0.5 × p. So p = 0.5 gives 0.26 in the first phase and 0.75 in
        // the second. An already initialised track jumps to 1; either way, starting tracks are
        // added and Miderel placed.
        if (!isTrackIntitialised)
        {
            float startProgress = trackInitialiserProgress;


            introController.Animate(true);

            float sanityProgress = 0f;

            introController.SetDoorMaterialProgress(0.01f);
            IEnumerator finishTrackJob = FinishTrackInitialiser(1 / 45f, (lProgress) =>
            {
                float lProgress2 = 0.5f * lProgress;
                introController.SetDoorMaterialProgress(0.01f + lProgress2);
                if (OnProgress != null)
                {
                    OnProgress(lProgress2);
                }
            });

            while (finishTrackJob.MoveNext())
            {
                yield return finishTrackJob.Current;
            }

            UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            // Pool objects are created out of view at (0, -1000, -1000).
            IEnumerator enumerator = endlessTrackController.builder.InitialisePoolObjects(new Vector3(0, -1000, -1000), false, new YieldTimer(this.yieldTime), (float jobProgress) =>
            {
                float progress = 0.5f + (0.5f * jobProgress);
                if (progress < sanityProgress)
                {
                    UnityEngine.Debug.LogError("Err");
                }
                sanityProgress = progress;
                introController.SetDoorMaterialProgress(progress);
                if (OnProgress != null)
                {
                    OnProgress(progress);
                }
            });
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current;
            }

            introController.Animate(false);
        }
        else
        {
            introController.SetDoorMaterialProgress(1);
        }
        
        // Normal starts use the tutorial-only mode until the tutorial is complete and then keep
        // the saved theme. A debug mode other than None builds from debugStartData instead.
        if (!debugStartModeEnabled || debugStartMode == EndlessState.DebugStartMode.None)
        {
            endlessTrackController.endlessState.AddStartingTracks(tutorialComplete ? EndlessState.StartMode.KeepThemeOnly : EndlessState.StartMode.TutorialOnly, SingletonMonoBehaviour<MissionManager>.Instance.SpeedLevelIncrease);
        }
        else
        {
            endlessTrackController.endlessState.AddStartingTracksDebug(debugStartData, SingletonMonoBehaviour<MissionManager>.Instance.SpeedLevelIncrease, debugStartMode);
        }

        // The offset is the negated track offset, so with the default of -40 Miderel is placed 40
        // units ahead of the node, matching the controller's shifted position.
        SetMiderelToEndlessCurrentNode(-endlessTrackOffsetZ);

        Resources.UnloadUnusedAssets();
        GC.Collect();

        for (int i = 0; i < 3; ++i)
        {
            yield return null;
        }
        
        SetTrackInitialised();

        if (OnComplete != null)
        {
            OnComplete();
        }
    }

    /// <summary>
    /// Once set, MainMenu entries no longer create a pool job, and the sleep timeout outside
    /// gameplay states falls back to the system setting.
    /// </summary>
    public void SetTrackInitialised()
    {
        isTrackIntitialised = true;
        trackInitialiserProgress = 0f;
    }

    /// <summary>
    /// Places Miderel at the current endless node's position shifted along z by pZOffset. For
    /// example, a node at z = -40 with an offset of 40 puts Miderel at z = 0.
    /// </summary>
    public void SetMiderelToEndlessCurrentNode(float pZOffset = 0)
    {
        if(endlessTrackController.currentNode == null)
        {
            UnityEngine.Debug.LogError("Programmer error, Track hasn't been built");
        }

        SingletonMonoBehaviour<MiderelController>.Instance.SetPositionAndOrientation(endlessTrackController.currentNode.trackInstance.transform.position + new Vector3(0, 0, pZOffset), true);
    }
    
    /// <summary>
    /// Counts down from signalCount and raises OnZero when a Signal brings the count to exactly
    /// zero. With 3, the third Signal fires it, and further signals go negative without firing
    /// again; a count created at zero never fires.
    /// </summary>
    public class CountdownEvent
    {
        public CountdownEvent(int signalCount)
        {
            this.InitialCount = CurrentCount = signalCount;
        }

        public event Action OnZero;
        public int CurrentCount { get; protected set; }
        public int InitialCount { get; protected set; }

        public void Signal()
        {
            CurrentCount--;
            if(CurrentCount == 0 && OnZero != null)
            {
                OnZero();
            }
        }
    }

    /// <summary>
    /// Values are Unity layer indices; GameLayersFlags turns each one into a single-bit mask.
    /// </summary>
    public enum GameLayers
    {
        Default = 0,
        GUI = 5,
        ObstacleTrigger = 8,
        Tap = 9,
        Track = 10,
        Obstacle = 11,
        Collectable = 12,
        Scylla = 13,
        Triggers = 14,
        // Can use these for hiding meshes from the shadow to fix rendering issue without additional shader variant
        LaneChaser = 15,
        RespawnZones = 17,
        TextureCompositing = 18,
        Cutscene = 19,
        Miderel = 20,
        MiderelCollect = 21,
        ShadowCast = 23,
        ShadowReceive = 24,
        Seasonal = 25,
        UIFore = 26,
        Avatar = 30,
    }

    /// <summary>
    /// These are bit masks for layer checks. For example, Obstacles = (1 &lt;&lt; 11) | (1 &lt;&lt;
    /// 8) = 2304, GameTriggers = 16384 + 131072 = 147456, and MiderelCollision = 149760.
    /// </summary>
    [Flags]
    public enum GameLayersFlags
    {
        Default = 1 << (int)GameLayers.Default,
        GUI = 1 << (int)GameLayers.GUI,
        ObstacleTrigger = 1 << (int)GameLayers.ObstacleTrigger,
        Tap = 1 << (int)GameLayers.Tap,
        Track = 1 << (int)GameLayers.Track,
        Obstacle = 1 << (int)GameLayers.Obstacle,
        Collectable = 1 << (int)GameLayers.Collectable,
        Scylla = 1 << (int)GameLayers.Scylla,
        LaneChaser = 1 << (int)GameLayers.LaneChaser,
        /// <summary>
        /// Uses bit 14, the same bit as GameLayers.Triggers.
        /// </summary>
        RenderTransition = 1 << 14,
        RespawnZones = 1 << (int)GameLayers.RespawnZones,
        TextureCompositing = 1 << (int)GameLayers.TextureCompositing,
        Cutscene = 1 << (int)GameLayers.Cutscene,
        Miderel = 1 << (int)GameLayers.Miderel,
        MiderelCollect = 1 << (int)GameLayers.MiderelCollect,
        ShadowCast = 1 << (int)GameLayers.ShadowCast,
        ShadowReceive = 1 << (int)GameLayers.ShadowReceive,
        Seasonal = 1 << (int)GameLayers.Seasonal,
        UIFore = 1 << (int)GameLayers.UIFore,
        Avatar = 1 << (int)GameLayers.Avatar,

        Obstacles = Obstacle | ObstacleTrigger,
        NearMiss = Obstacle,
        Rideable = NearMiss | Track,
        GameTriggers = RenderTransition | RespawnZones,

        // Nice combos
        MiderelCollision = Obstacles | GameTriggers,
        AllCharacter = Miderel,
    }
}

/*
 * Runs the witch boss encounter and its smaller appearances during endless runs. The battle is a
 * state machine: SetAttackState runs EndAttackState for the old state, stores the new one, then
 * runs BeginAttackState. Cutscene callbacks, Invoke timers and LateUpdate drive it from Intro
 * through lane walkers and chase rounds, then Rewards, Outro and Complete. A separate track state
 * tells the spawned BossTrackController which pieces to lay through the NextTrackPieceNeeded
 * callback. Lane walkers come from themed asset pools built in Load, so Load must finish before a
 * battle starts. Endless mode uses the same transforms for the ChaseGame and TrackSide states,
 * which are assigned directly and skip the begin/end handlers.
 */
using UnityEngine;
using ResourceMan;
using System.Collections;
using System.Collections.Generic;
using System;

public class Scylla : SingletonMonoBehaviour<Scylla>
{
	[SerializeField]
    [Header("- Debug -")]
    private bool debugSkipBoss;
    
	[Header("- Setup- ")]
	public Transform		 m_Scylla;
	public Transform		 m_ScyllaSub;
	public Transform		 m_ScyllaBroom;
	public AnimationCurve 	 m_ScyllaDistanceCurve;
	public AnimationCurve 	 m_ScyllaBob;
	public AnimationManager  m_ScyllaAnimationManager;
	public GameObject[]		 m_Positions;
	public ScyllaSpell[] 	 m_Spells;
	public Collider			 m_Collider;
	public Transform		 m_LeftHand;
    public Transform		 m_RightHand;
	public Transform		 m_SkyCameraRoot;
	public GameObject		 m_LaneWalkerRoot;
	public Transform 		 m_VortexTransform;

	[Header("- Tracks -")]
	public TrailRenderer	m_Trail;

	[Header("- Tracks -")]
	public BossTrackController m_BossTrackControllerPrefab;
	public Vector3			   m_BossTrackStartPosition;
	public TrackDef 		   m_RepeatingTrack;
	public TrackDef[]		   m_IntroTracks;
	public TrackDef[] 		   m_ChaseLaneItems;
	public TrackDef			   m_ChaseTutorialLaneItem;
	public TrackDef[]		   m_RewardTracks;
	public TrackDef[]		   m_ExitTracks;

	[Header("- Audio -")]
	public AudioPoolRandomClip m_AudioLaugh;
	public AudioPoolRandomClip m_AudioCast;
	public AudioPoolRandomClip m_AudioDefeat;
	public AudioPoolRandomClip m_AudioScream;
	public AudioPoolRandomClip m_AudioRockHit;
	public AudioPoolRandomClip m_AudioScyllaHit;
	public AudioPoolRandomClip m_AudioSkySpell;
	public AudioPoolRandomClip m_AudioFloorExplosion;
	public AudioPoolRandomClip m_AudioVortex;
	public AudioPoolRandomClip m_AudioBoulderTap;
    public float			   m_AudioTime_LaughIntro;
    public float			   m_AudioTime_LaughCast;
    public float			   m_AudioTime_Cast;
    public float			   m_SpellDelay = 0.5f;
    public float			   m_TrailTime = 0.75f;

    [Header("- Walker settings -")]
    public float				m_SpawnDistance = 20;
    public bool					m_SpawnLaneWalkers = true;
    public float				m_WalkerMaxDistance;
    [ResManAsset(null, ".prefab", null, new string[]{"Boss"}, null)]
    public string 				m_WalkerDestructable;
	[ResManAsset(null, ".prefab", null, new string[]{"Boss"}, null)]
    public string 				m_WalkerIndestructable;
	public float				m_StartLaneOffset;
	
	[Header("- Obstacle settings -")]
	public Transform 			m_HitPosition;
	public AnimationCurve		m_ReturnServeCurve;

	[Header("- Coin Stream -")]
	public CoinStreamController m_CoinStreamController;
	[ResManAsset(null, ".prefab")]
	public string 				m_CoinAssetPath;
	public int					m_CoinStreamRewardCount =5;
	public float				m_CoinStreamSpawnRadius = 1;
	public float				m_CoinStreamSpawnVelocity = 5;
	public float				m_CoinStreamInterval = 0.1f;

	/// <summary>
	/// Order of attack rounds after the intro. SetNextAttackState_Invoke steps through it and wraps
	/// around, so with the default two entries the rounds alternate between lane walkers and chase
	/// until Scylla's life reaches zero.
	/// </summary>
	[Header("- Attack Sequences -")]	
	public eAttackState[]		m_Sequence = new eAttackState[] { eAttackState.LaneWalkersIntro, eAttackState.ChaseIntro };

	/// <summary>
	/// Difficulty tiers in ascending order. LoadBossDifficulty picks one from the stored
	/// Boss_Count.
	/// </summary>
	public BossDifficulty[]		m_BossDifficulty;
	public int 					m_ScyllaLife;
	[Header("- Boss settings -")]
	public float				m_MiderelVelocity = 16;
	public float				m_StartVelocity = 7;
	public float				m_OutroOffset = 50;
	public UISlider 			m_ScyllaLifeUI;
	public Transform[] 			m_TutorialUI;

	[Header("- Track Side -")]
	public float 				m_Distance_Appear = 40;
	public float				m_Distance_Laugh = 20;

	[Header("- Character -")]
	public CharacterHandler 	m_ScyllaHandler;
	public TwitchInfo 			m_TwitchInfo;
	public Transform 			m_TrackSideVortexTransform;

    /// <summary>
    /// Raised once per reward phase with the end-of-track position, when the reward and exit queue
    /// has run dry.
    /// </summary>
    public delegate void OutroTrackPlaced(Vector3 lExitPosition);
    public event OutroTrackPlaced OnOutroTrackPlaced;
    
    private BossThemePackage	m_ThemePackage;
	private bool				m_ScyllaActive = false;
	private bool				m_SpellActive = false;
    private float				m_ScyllaTimer = 0;
	private float				m_Distance = 0;
	private float				m_ScyllaDistance = 2;
	/// <summary>
	/// Index into m_Spells. Lane walker rounds set it to 1 and chase rounds set it to 0, and
	/// Attack_Invoke uses it to pick the recast interval.
	/// </summary>
	private int 				m_SpellIndex = 0;
	private int 				m_SpellPositionIndex = 0;
	private bool				m_RightHandCast = true;
    private Transform			m_HandPos;
    private bool                m_BossFollowPlayer = false;
	private bool				m_BossFollowCutscene = false;
	/// <summary>
	/// Position in m_Sequence. StartBossBattle resets it to 0, but the first round is entered
	/// through EndIntro_Callback, so the first advance lands on entry 1.
	/// </summary>
	private	int					m_CurrentAttackIndex = 0;
	private bool				m_PlacedOutroTrack;
	
	/// <summary>
	/// Drives the LateUpdate dispatch and which branch PlayerDamaged, SaveMeBossResumeGame and
	/// ChaseEnd take.
	/// </summary>
	private eAttackState m_AttackState		= eAttackState.LaneWalkers;

	/// <summary>
	/// State entered once a Switch cutscene ends (EndSwitch_Callback) or the short delay after the
	/// intro ends (NextState_Invoke).
	/// </summary>
	private eAttackState m_NextState		= eAttackState.LaneWalkers;
	/// <summary>
	/// Selects what NextTrackPieceNeeded returns. It is kept apart from m_AttackState so the track
	/// can change content before or after the attack logic does.
	/// </summary>
	private eAttackState m_TrackState		= eAttackState.LaneWalkers;
	/// <summary>
	/// One slot per lane, indexed 0 to 2, holding the tappable walker in that lane. HideAllTargetUI
	/// and the "ManagedSprite Target" names use the same 0..2 / 1..3 mapping.
	/// </summary>
	private ReturnFireObject[] m_DestructableWalkers = new ReturnFireObject[3];
    /// <summary>
    /// Pool tokens of every live walker. ReturnWalker uses them to hand the instance back, and
    /// ReturnAllLaneWalkers walks them to clear the lane.
    /// </summary>
    private Dictionary<BossWalkerController, AssetToken> m_ActiveWalkerTokens = new Dictionary<BossWalkerController, AssetToken>();
	private PooledAssetProvider	 m_themedAssetPools;
    /// <summary>
    /// Bit set of completed tutorial steps. StartBossBattle sets it to 0xFF (every bit of All) when
    /// the stored tutorial flag is set.
    /// </summary>
    private eTutorialTasks       m_TutorialsComplete;
    private ShuffleBag<int>		 m_LaneSpawnBag;
	private int					 m_NumSpawned;
	/// <summary>
	/// Count of boulders sent back but not yet resolved. Spawning resumes only when a hit brings it
	/// back to zero.
	/// </summary>
	private int					 m_NumReturned;
	/// <summary>
	/// Seconds for m_Distance to ramp from 0 to 1 when a chase starts.
	/// </summary>
	private float				 m_ChaseDistanceTime = 1;
	/// <summary>
	/// Spawn waves fired in the current lane walker round, compared against m_LaneWalker_Count.
	/// </summary>
	private int					 m_LaneWalkerLoopCount = 0;
	private bool     			 m_SpawnedObstacles = false;
	[SerializeField]
	private BossDifficulty		 m_CurrentBossDifficulty;
	[SerializeField]
	private int					 m_BossDifficultyIndex;
	private bool 				 m_DoChase = false;
	private ShuffleBag<int>		 m_ChaseIndexBag;
	private bool 				 m_DebugAutoPlay;
	private float 				 m_DebugTimeToAttack;
	private Vector3				m_tScratchVector3 = Vector3.zero;
	private BossTrackController	m_BossTrackController;
	private bool 				m_FirstSpell = false;
	/// <summary>
	/// True on the frame the input controller reports a touch release. UpdateLaneWalkers reads it
	/// together with the stored tap position.
	/// </summary>
	private bool WasTapped
	{
		get { return SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController.WasActivated(
			InputController.State.TouchUp); }
	}
	private Vector3 GetTapPosition
	{
		get { return SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController.m_TapPosition; }
	}

	public ITrackController				TrackController					{ get { return m_BossTrackController; } }
	private eTrackSideState				m_TrackSideState 				= eTrackSideState.Wait;

	/// <summary>
	/// Builds a shuffle bag of chase lane item indices 0..n-1, so each chase item is used once
	/// before any repeats.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		// Scylla starts unhittable. The collider is only enabled when a chase begins.
		m_Collider.enabled 	= false;
        m_ScyllaSub.gameObject.SetActive(true);
        ResetScylla(false);

        Debug_Menu();

		List<int> x = new List<int>();
    	for(int i=0; i < m_ChaseLaneItems.Length; ++i)
        	x.Add(i);
        m_ChaseIndexBag = new ShuffleBag<int>(x.ToArray());
    }

    /// <summary>
    /// Clears the debug skip flag so a saved scene cannot bypass the battle, and leaves both states
    /// at Complete until StartBossBattle runs. It creates the track controller, hooks its piece
    /// callback and keeps it inactive until the Intro state turns it on.
    /// </summary>
    void Start()
    {
        if(debugSkipBoss)
        {
            debugSkipBoss = false;
            MoonBug.LogWarning("[Scylla] debugSkipBoss was enabled on startup. It has been set to false, but needs changing in the project", false);
        }

        m_ScyllaAnimationManager.PreLoadAnimation(null);//preload the boss character

        m_AttackState 	  = m_TrackState = eAttackState.Complete;
		m_BossDifficultyIndex = 0;

		m_BossTrackController = Instantiate(m_BossTrackControllerPrefab.gameObject).GetComponent<BossTrackController>();
        m_BossTrackController.transform.position = m_BossTrackStartPosition;
		m_BossTrackController.NextTrackPieceNeeded = NextTrackPieceNeeded;
		m_BossTrackController.gameObject.SetActive(false);
		
		// Keeps Scylla's tint in step with the track tint.
		TrackTintMgr.Instance.OnTintChanged += TintScylla;
	}
   
	/// <summary>
	/// Skips all updates while time is stopped. In endless mode it serves the track-side and
	/// chase-game appearances. In a boss battle it updates the lane walkers, the chase, or keeps
	/// Scylla on the player's interpolated lane during a Switch cutscene.
	/// </summary>
	void LateUpdate ()
	{
        if(Time.timeScale > 0)
        {
		    switch(GameController.Instance.state)
		    {
		    case GameController.State.Endless:
                switch(m_AttackState)
                {
                    case eAttackState.TrackSide:
						TrackSideUpdate();
                        break;

					case eAttackState.ChaseGame:
						ScyllaChaseMovement();
                        break;
                }
    		    break;
            case GameController.State.Boss:
			    switch(m_AttackState)
			    {
			    case eAttackState.LaneWalkers:

                    if(MiderelController.Instance.MiderelState == MiderelController.eState.Boss)
                    {
				        UpdateLaneWalkers();
                        // Debug autoplay counts a fake return before calling ReturnFireHit, which
                        // decrements it again. The outstanding count stays level while one life is
                        // removed about every second.
                        if(m_DebugAutoPlay)
                        {
                            m_DebugTimeToAttack -= Time.deltaTime;
                            if(m_DebugTimeToAttack < 0)
                            {
                                m_DebugTimeToAttack = 1;
                                m_NumReturned++;
                                ReturnFireHit(null);
                            }
                        }
                    }
				    break;
			    case eAttackState.Chase:
				    ScyllaChaseMovement();
				    break;
				case eAttackState.Switch:
					if (m_BossFollowCutscene)
					{
						m_ScyllaSub.localPosition 	 = MiderelController.Instance.InterpolatedLanePosition;
					}
					break;
			    }
                break;
		    }

			// The trail is shown only while the broom is visibly scaled up, so a hidden broom
			// leaves no trail.
			if(m_ScyllaBroom.localScale.x > 0.1f)
				m_Trail.gameObject.SetActive(true);
			else
				m_Trail.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Walks the tiers, subtracting each m_TimesToPlay from the stored boss count, and picks the
    /// first tier where the count goes negative. Example with TimesToPlay {2,3,1}: a count of 4
    /// gives 2, then -1, so index 1. A count of 6 gives 4, 1, 0 and never goes negative, so the
    /// last tier is kept. The final clamp gives 0 when the array is empty.
    /// </summary>
    private void LoadBossDifficulty()
    {
        int lBossCount = 0;
        User.Instance.GetSetting("Boss_Count", out lBossCount);

        m_BossDifficultyIndex = m_BossDifficulty.Length - 1;
        for(int i=0; i < m_BossDifficulty.Length; ++i)
        {
            lBossCount -= m_BossDifficulty[i].m_TimesToPlay;
            if(lBossCount < 0)
            {
                m_BossDifficultyIndex = i;
                break;
            }
        }
        m_BossDifficultyIndex = Mathf.Clamp(m_BossDifficultyIndex, 0, m_BossDifficulty.Length-1);        
    }

    /// <summary>
    /// Counted when the Outro state ends, so a completed battle moves later battles toward harder
    /// tiers.
    /// </summary>
    private void IncreaseBossDifficulty()
    {
        User.Instance.IncrementSettingCloud("Boss_Count", 1);
    }

    /// <summary>
    /// With lSkyCamera, Scylla is placed at the sky camera root's world pose for the lane walker
    /// round. Otherwise she returns to her local origin. The sub transform and trail are always
    /// reset.
    /// </summary>
    public void ResetScylla(bool lSkyCamera)
    {
        if(lSkyCamera)
        {
			m_Scylla.localPosition 	 = m_SkyCameraRoot.position;
			m_Scylla.localRotation 	 = m_SkyCameraRoot.rotation;
        }
        else
        {
            m_Scylla.ObjectLocalReset();
        }
        m_ScyllaSub.ObjectLocalReset();
		ResetTrail();
    }
	
	/// <summary>
	/// Sets a negative trail time, and TrailRest_Invoke later restores m_TrailTime.
	/// </summary>
	public void ResetTrail()
	{
		m_Trail.time = -1;
        this.InvokeFrameFF("TrailRest_Invoke", 2);
    }

	public void TrailRest_Invoke()
	{
		m_Trail.time = m_TrailTime;
	}

	/// <summary>
	/// Turns off the spell and active flags and the collider, and hides the current hand spell.
	/// Clearing m_SpellActive makes pending Attack_Invoke and CastSpell_Invoke calls do nothing.
	/// </summary>
	public void ScyllaEnd()
	{
		m_SpellActive = m_ScyllaActive = false;
		m_Collider.enabled 	 = false;
		m_Distance 		  = 0;
		m_Spells[m_SpellIndex].m_HandSpell.SetActive(false);
		CameraController.Instance.DoCamersShake(0.5f, 1.0f);
	}

    /// <summary>
    /// Logs the daily boss metric only when the stored day of year differs from today, then stores
    /// today. It must load the difficulty tier before reading its life, UI segments and lane
    /// shuffle bag. The battle begins through SetAttackState(Intro), after the state is forced to
    /// Idle so the Intro begin handler runs.
    /// </summary>
    public void StartBossBattle()
	{
        int		lLastBossDay = -1;
        bool	setting = User.Instance.GetSetting("LastBossDay", out lLastBossDay);

        if (setting == false) lLastBossDay = -1;

        int lDayOfBoss = DateTime.Now.DayOfYear;
        if (lLastBossDay == -1 || lDayOfBoss != lLastBossDay)
        {
            Dictionary<string, string> metricsDict = new Dictionary<string, string>();
            metricsDict.Add("Daily Boss", "1");
            MetricsManager.LogEventWithParameters("Boss", metricsDict, isImportant:false);

            User.Instance.SetSettingCloud("LastBossDay", lDayOfBoss);
        }

        InitScylla();
		m_HandPos 		= m_RightHand;
		m_SpellIndex 	= 1;

        LoadBossDifficulty();

        m_CurrentBossDifficulty  = m_BossDifficulty[m_BossDifficultyIndex];
        m_ScyllaLife             = m_CurrentBossDifficulty.m_ScyllaLife;
        HUDEndlessPage.Instance.BossUISegments(m_ScyllaLife);
        m_LaneSpawnBag           = new ShuffleBag<int>(m_CurrentBossDifficulty.m_LaneWalker_LaneSuffleBag);
		m_AttackState   = m_TrackState = eAttackState.Idle;
		m_CurrentAttackIndex = 0;
        
		// Clears slots left from an earlier battle so stale walkers are not treated as targets.
		for(int i=0; i < m_DestructableWalkers.Length; ++i)
            m_DestructableWalkers[i] = null;

		m_NumSpawned 	 = 0;
		m_NumReturned 	 = 0;
        
		m_SpawnedObstacles 	= false;

        m_ScyllaLifeUI.value = 1;

		m_LaneWalkerRoot.SetActive(true);

		MiderelController.Instance.BossPickups(true);

		SetAttackState(eAttackState.Intro);

        // A player who has not finished the tutorial gets the tap prompt and an empty bit set,
        // which makes walker tutorial markers and the chase tutorial piece appear.
        bool bossTutorialComplete;
        User.Instance.GetSetting("TutorialBoss", out bossTutorialComplete);
        if(bossTutorialComplete == true)
            m_TutorialsComplete = (eTutorialTasks) 0xFF;
        else
        {
            m_TutorialsComplete = 0;
            UI.Instance.TutorialDisplay("Tutorial_TapTarget");
        }

		m_VortexTransform.gameObject.SetActive(false);

        HUDEndlessPage.Instance.PickupUI(false);
        HUDEndlessPage.Instance.HideMenu();

        FFAchievementManager.Instance.CompleteChallengeTriple("A_ExplorerExtraordinaire", "Rank{0}_ExplorerExtraordinaire");
        MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_visit, 1);
    }
    
    public void InitScylla()
    {
        m_ScyllaAnimationManager.Stop();
        ResetScylla(false);
        m_ScyllaSub.gameObject.SetActive(true);
    }

	/// <summary>
	/// Driven as a coroutine. Each sub-job's enumerator is stepped by hand and yields to the caller
	/// only when the timer asks, so short jobs can finish in one frame. Progress is split in
	/// halves: (job + progress) / 2, so the pool job at 50% reports (1 + 0.5) / 2 = 0.75.
	/// </summary>
	public IEnumerator Load(BossThemePackage lBossThemePackage, DecorationLevel lDecorationLevel, YieldTimer lTimer, Action<float> lOnProgress)
    {
        m_ThemePackage = lBossThemePackage;
		
		int lJobNum = 0;

        IEnumerator e;
        e = m_BossTrackController.Build(m_ThemePackage.themeContext, m_CoinStreamController, lDecorationLevel, lTimer,
            (float lProgress) => {
                if (lOnProgress != null)
                    lOnProgress((lJobNum + lProgress) / 2);
            });

        while(e.MoveNext())
        {
            if(lTimer.ShouldYield())
            {
                yield return e.Current;
                lTimer.ResumedFromYield();
            }
        }
		++lJobNum;

        // Pools live under this object's parent. Both walker prefabs get 10 instances, and coins
        // get three times the reward count, 15 with the default of 5.
        m_themedAssetPools = (new GameObject("Asset Pool Group")).AddComponent<PooledAssetProvider>();
        m_themedAssetPools.transform.parent = transform.parent;

        m_themedAssetPools.CreatePoolGroupsForContext(m_ThemePackage.themeContext);

        AssetPool lPool;
        lPool = m_themedAssetPools.AddAssetPoolImmediately(m_ThemePackage.themeContext, m_WalkerDestructable);
        lPool.targetInstanceCount = 10;

        lPool = m_themedAssetPools.AddAssetPoolImmediately(m_ThemePackage.themeContext, m_WalkerIndestructable);
        lPool.targetInstanceCount = 10;

		lPool = m_themedAssetPools.AddAssetPoolImmediately(m_ThemePackage.themeContext, m_CoinAssetPath);
        lPool.targetInstanceCount = m_CoinStreamRewardCount * 3;

        e = m_themedAssetPools.UpdatePoolInstanceCounts(TrackAssetPoolGroup.UpdateType.Add, lTimer,
            (float lProgress) => {
                if (lOnProgress != null)
                    lOnProgress((lJobNum + lProgress) / 2);
            });

        while (e.MoveNext())
        {
            if (lTimer.ShouldYield())
            {
                yield return e.Current;
                lTimer.ResumedFromYield();
            }
        }
        ++lJobNum;
        
        // The track controller was active only to build. It stays off until the Intro state.
        m_BossTrackController.gameObject.SetActive(false);
    }

    /// <summary>
    /// Scheduled after the defeat animation in ReturnFireHit. It clears any walkers still in the
    /// lanes before the reward phase.
    /// </summary>
    public void FinishBossBattle_Invoke()
    {
		ReturnAllLaneWalkers();
        SetAttackState(eAttackState.RewardsIntro);
    }

    public void EndBossBattle()
    {
		SetAttackState(eAttackState.Complete);
        MiderelController.Instance.StartRunning(true);
        CameraController.Instance.BeginUse("Follow", true);
	}

	public void ExitBossBattle()
	{
		SetAttackState(eAttackState.Complete);
		m_BossTrackController.Reset();
		m_BossTrackController.gameObject.SetActive(false);
	}

    /// <summary>
    /// Cancels every pending Invoke on this component, including spawn and spell timers.
    /// SaveMeBossResumeGame restarts the ones the current state needs. In a lane walker round it
    /// also clears walkers and markers.
    /// </summary>
    public void PlayerDamaged()
    {
		CancelInvoke();
		switch(m_AttackState)
		{
            case eAttackState.LaneWalkers:
                this.CancelInvokeFF("SpawnWalkerInLane_Invoke");
                HideAllTargetUI();
                ReturnAllLaneWalkers();
                Dictionary<string, string> metricsDict = new Dictionary<string, string>();
                metricsDict.Add("Death", "1");
                metricsDict.Add("Death Difficulty Walker", m_BossDifficultyIndex.ToString());
                MetricsManager.LogEventWithParameters("Boss", metricsDict, isImportant:false);
                break;
            case eAttackState.Chase:
                Dictionary<string, string> metricsDict2 = new Dictionary<string, string>();
                metricsDict2.Add("Death", "1");
                metricsDict2.Add("Death Difficulty Chase", m_BossDifficultyIndex.ToString());
                MetricsManager.LogEventWithParameters("Boss", metricsDict2, isImportant:false);
                break;
		}
    }

    /// <summary>
    /// Restores what PlayerDamaged cancelled for the state the player died in: the repeating spawn
    /// loop, the chase attack loop with its spell flag, a stopped Switch cutscene, or a respawn
    /// during rewards.
    /// </summary>
    public void SaveMeBossResumeGame()
    {
		MiderelController.Instance.TargetVelocity = m_MiderelVelocity;
        switch(m_AttackState)
        {
		case eAttackState.LaneWalkers:
            HUDEndlessPage.Instance.BossUI(true);
			
			CameraController.Instance.BeginUse("FollowBossLaneWalkers", true);

			m_ScyllaAnimationManager.PlayAnimationInstant("Sky_Cycle");
			InvokeRepeating("DoLaneWalkerSpawn_Invoke", 2, m_CurrentBossDifficulty.m_LaneWalker_LoopTime);

			MiderelController.Instance.ControlState = (int)MiderelController.eState.Boss;
			
			break;
		case eAttackState.Switch:
			SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
			MiderelController.Instance.PlayAnimation("Cycle");
			break;
        case eAttackState.Chase:
            HUDEndlessPage.Instance.BossUI(true);
            
            CameraController.Instance.BeginUse("FollowBossChase", true);
            
            m_ScyllaAnimationManager.PlayAnimationInstant("Broom_Cycle");
            
            Invoke("Attack_Invoke", 1);
            
            m_SpellActive = true;
            
            MiderelController.Instance.ControlState = (int)MiderelController.eState.Endless;
            break;
        case eAttackState.Rewards:
            CameraController.Instance.BeginUse("FollowBossChase", true);
            MiderelController.Instance.ResetToSpawnPoint();
            MiderelController.Instance.ControlState = (int) MiderelController.eState.Endless;
            break;
		}
	}


    /// <summary>
    /// Setting the current state again does nothing. Begin handlers may call this again (for
    /// example ChaseIntro moving on to Chase or Switch), so m_AttackState is assigned before
    /// BeginAttackState runs.
    /// </summary>
    void SetAttackState(eAttackState lNewState)
    {
        if(lNewState != m_AttackState)
        {
            eAttackState lOldState = m_AttackState;
            EndAttackState(lNewState, lOldState);
            m_AttackState = lNewState;
            BeginAttackState(lNewState, lOldState);
        }
    }

    /// <summary>
    /// Leaving Intro starts the player's boss run and logs the start metric. Leaving LaneWalkers
    /// cancels all timers and clears walkers and target UI. Leaving Chase stops the chase flag.
    /// Leaving Outro records the completed battle.
    /// </summary>
    void EndAttackState(eAttackState lNewAttackState, eAttackState lOldAttackState)
    {
        switch (lOldAttackState)
        {
            case eAttackState.Intro:
                MiderelController.Instance.BeginBoss(m_StartVelocity, m_MiderelVelocity);
                
                m_ScyllaHandler.Begin_Twitch(m_TwitchInfo);

                HUDEndlessPage.Instance.FriendChaseUI(false);
				
				HUDEndlessPage.Instance.ShowMenu();

                Dictionary<string, string> metricsDict = new Dictionary<string, string>();
                metricsDict.Add("Started", "1");
                metricsDict.Add("Started Difficulty", m_BossDifficultyIndex.ToString());
                MetricsManager.LogEventWithParameters("Boss", metricsDict, isImportant:false);
                break;
            case eAttackState.LaneWalkersIntro:
                
                break;
            case eAttackState.LaneWalkers:
                CancelInvoke();
                this.CancelInvokeFF("SpawnWalkerInLane_Invoke");
                ReturnAllLaneWalkers();
                
                HUDEndlessPage.Instance.BossUI(false);
                
                HideAllTargetUI();
                break;
            case eAttackState.ChaseIntro:
                
                break;
            case eAttackState.Chase:
                CancelInvoke();
                m_DoChase = false;
                break;
            case eAttackState.Outro:
                transform.position = Vector3.zero;

                IncreaseBossDifficulty();

				MiderelController.Instance.BossPickups(false);
                break;
            case eAttackState.Rewards:
                break;
        }
    }

    void BeginAttackState(eAttackState lNewState, eAttackState lOldState)
    {

        switch (lNewState)
        {
            case eAttackState.Intro:
                CameraController.Instance.BeginUse("FollowCutscene");
                MiderelController.Instance.ControlState = (int)MiderelController.eState.Cutscene;
                CutsceneManager.Instance.PlayCutscene("BossIntro", false, true);

				m_BossTrackController.gameObject.SetActive(true);
				SetTrackState(m_AttackState);
                m_BossTrackController.Update();
                break;
            // Switches the track to lane walker pieces at once. Coming from the intro cutscene, it
            // moves on after 0.5 s. Coming from an earlier round, it plays the switch cutscene and
            // waits for EndSwitch_Callback.
            case eAttackState.LaneWalkersIntro:
				SetTrackState(eAttackState.LaneWalkers, true);
				
                m_SpellIndex = 1;
                m_NumSpawned = 0;
				m_LaneWalkerLoopCount = 0;
                
                m_NextState = eAttackState.LaneWalkers;

                if (lOldState == eAttackState.Intro)
                {
                    Invoke("NextState_Invoke", 0.5f);

                }
                else
                {
					CutsceneManager.Instance.PlayCutscene("BossSwitchLaneWalker");
                    SetAttackState(eAttackState.Switch);
                }
                break;
            case eAttackState.LaneWalkers:
                HUDEndlessPage.Instance.BossUI(true);
                // Scylla is placed at the sky camera root and hidden, then plays her intro. The
                // repeating spawn loop starts 2 s later.
                ResetScylla(true);
                m_ScyllaAnimationManager.Stop();
				m_ScyllaAnimationManager.PlayAnimationInstant("Sky_Hide");
				
				CameraController.Instance.BeginUse("FollowBossLaneWalkers");

				MiderelController.Instance.ControlState = (int)MiderelController.eState.Boss;

				InvokeRepeating("DoLaneWalkerSpawn_Invoke", 2, m_CurrentBossDifficulty.m_LaneWalker_LoopTime);
                m_ScyllaAnimationManager.PlayAnimation("Sky_Intro", false);
                m_ScyllaAnimationManager.PlayAnimationQueued("Sky_Cycle");
                m_AudioLaugh.PlayClipTimed(m_AudioTime_LaughIntro);
				break;
			case eAttackState.Switch:
				// Resets Scylla on a later frame while the cutscene takes control of the player.
				// From now on LateUpdate keeps Scylla following the player's lane.
				this.InvokeFrameFF("ResetScylla_Invoke", 1);
				MiderelController.Instance.ControlState = (int)MiderelController.eState.Cutscene;
				m_BossFollowCutscene = true;
				break;
            // Coming straight from the intro, the chase starts at once. Otherwise it waits for the
            // switch cutscene.
            case eAttackState.ChaseIntro:
				SetTrackState(eAttackState.Chase, true);
				
                m_NextState = eAttackState.Chase;

                if (lOldState == eAttackState.Intro)
                {
                    SetAttackState(m_NextState);
                }
                else
                {
                    SetAttackState(eAttackState.Switch);
					CutsceneManager.Instance.PlayCutscene("BossSwitchChase");
                }
                break;
            case eAttackState.Chase:
                // The chase itself starts in the next ScyllaChaseMovement. Clearing m_ScyllaActive
                // there restarts the distance ramp and the attack loop.
                ResetScylla(false);
                
                CameraController.Instance.BeginUse("FollowBossChase");
                
                MiderelController.Instance.ControlState = (int)MiderelController.eState.Endless;
                m_DoChase = true;
                m_ScyllaActive = false;
                m_SpawnedObstacles = false;
                break;
            case eAttackState.Idle:
                // Do nothing
                break;
            // Queues the reward and exit track before the switch cutscene, so the pieces are ready
            // when play resumes.
            case eAttackState.RewardsIntro:
                HUDEndlessPage.Instance.BossUI(false);

                m_NextState = eAttackState.Rewards;

				SetTrackState(m_NextState, true);

                SetAttackState(eAttackState.Switch);
                CutsceneManager.Instance.PlayCutscene("BossSwitchResult");

                m_SpawnedObstacles = false;

                break;
            case eAttackState.Rewards:
                // Saves the tutorial as done if any tutorial bit is set. A single boulder tap (bit
                // 0) is enough.
                if((m_TutorialsComplete & eTutorialTasks.All) != 0)
                    User.Instance.SetSettingCloud("TutorialBoss", true);

                CameraController.Instance.BeginUse("FollowBossChase");
                
                MiderelController.Instance.ControlState = (int)MiderelController.eState.Endless;

                CutsceneManager.Instance.PlayCutscene("BossPreOutro");

                // The pre-outro cutscene objects and the other character are placed m_OutroOffset
                // beyond the end of the queued track.
                Vector3 lPos = m_BossTrackController.GetEndTrackPosition();
                lPos.z += m_OutroOffset;
                CutsceneManager.Instance.SetObjectsPosition(lPos);
                CharacterManager.Instance.OppositCharacterHandler.transform.position = lPos;
                break;
            // Places the outro cutscene, camera pivot and Scylla at the same point beyond the
            // track end, logs completion, and counts the character-specific mission for character
            // indices 0 and 1 only.
            case eAttackState.Outro:
                HUDEndlessPage.Instance.HideMenu();
                SetTrackState(m_AttackState);

                Vector3 lEndPos = m_BossTrackController.GetEndTrackPosition();
                lEndPos.z += m_OutroOffset;
                
                MiderelController.Instance.EndBoss(lEndPos);
                CameraController.Instance.BeginUse("FollowCutscene");
                
                CutsceneManager.Instance.PlayCutscene("BossOutro");
                
                CutsceneManager.Instance.SetObjectsPosition(lEndPos);
                transform.position = lEndPos;
                CutsceneManager.Instance.CameraPivot.localPosition = lEndPos;

                ResetScylla(false);
                m_Scylla.localPosition = lEndPos;

                Dictionary<string, string> metricsDict = new Dictionary<string, string>();
                metricsDict.Add("Complete", "1");
                metricsDict.Add("Complete Difficulty", m_BossDifficultyIndex.ToString());
                MetricsManager.LogEventWithParameters("Boss", metricsDict, isImportant:false);

                FFAchievementManager.Instance.CompleteChallengeTriple("A_WitchWrangler", "Rank{0}_WitchWrangler");
                MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_defeatScylla, 1);
                switch (CharacterManager.Instance.CharacterIndex)
                {
                    case 0:
                        MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_bossMiderel, 1);
                        break;

                    case 1:
                        MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_bossHugolina, 1);
                        break;
                }
               
                break;

            // Shared teardown for finished, exited and left battles. It cancels timers, clears
            // coin streams, hides Scylla's effects and restores the endless HUD. The menu comes
            // back only when the game is in the Boss or Endless state.
            case eAttackState.Complete:
				m_ScyllaHandler.End_Twitch();
                CancelInvoke();
                m_CoinStreamController.ReturnAllCoinStreams();
                ScyllaEnd();
                ResetScylla(false);
				
                HUDEndlessPage.Instance.BossUI(false);
                HUDEndlessPage.Instance.FriendChaseUI(true);
                
                HUDEndlessPage.Instance.PickupUI(true);
                
                UI.Instance.TutorialHide("Tutorial_TapTarget");
                
                if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Boss ||
                    SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Endless)
                    HUDEndlessPage.Instance.ShowMenu();
                break;
        }
    }

	public void ResetScylla_Invoke() 
	{
		ResetScylla(false);
	}

    public void NextState_Invoke()
    {
        SetAttackState(m_NextState);
    }

    public void LaneWalkersIntro_Invoke()
    {
        SetAttackState(eAttackState.LaneWalkers);
    }

    public void ChaseIntro_Invoke()
    {
        SetAttackState(eAttackState.Chase);
    }

	/// <summary>
	/// Acts only when the track state changes. It sets how many nodes the controller keeps behind
	/// and ahead, and fills the queue for Intro and Rewards. Rewards clears the queue first, then
	/// queues the first reward track and every exit track, and resets the outro flag. Other states
	/// such as ChaseIntro only trigger AddNodesAhead.
	/// </summary>
	void SetTrackState(eAttackState lNewState, bool lUpdateActiveTracksImmediately = true)
	{
		if(lNewState != m_TrackState)
		{
			m_TrackState = lNewState;

			switch(lNewState)
			{
				case eAttackState.Intro:
					m_BossTrackController.m_TrackNodesBehind = 4;
					m_BossTrackController.m_TrackNodesAhead = 2;
					for(int i=0; i < m_IntroTracks.Length; ++i)
					{
						TrackQueueItem lItem = new TrackQueueItem();
						m_IntroTracks[i].Set(m_ThemePackage.themeContext, lItem);
						m_BossTrackController.queue.PushBack(lItem);
					}
					break;

				case eAttackState.LaneWalkers:
					m_BossTrackController.m_TrackNodesBehind = 4;
					m_BossTrackController.m_TrackNodesAhead = 2;
					break;
					
				case eAttackState.Chase:
					m_BossTrackController.m_TrackNodesBehind = 4;
					m_BossTrackController.m_TrackNodesAhead = 3;
					break;

				case eAttackState.Rewards:
					m_BossTrackController.m_TrackNodesBehind = 2;
					m_BossTrackController.m_TrackNodesAhead = 3;
					m_BossTrackController.queue.Clear();
					m_PlacedOutroTrack = false;

                    {
                        TrackQueueItem lItem = new TrackQueueItem();
                        m_RewardTracks[0].Set(m_ThemePackage.themeContext, lItem);
                        m_BossTrackController.queue.PushBack(lItem);
                    }


                    for (int i=0; i < m_ExitTracks.Length; ++i)
					{
                        TrackQueueItem lItem = new TrackQueueItem();
                        m_ExitTracks[i].Set(m_ThemePackage.themeContext, lItem);
						m_BossTrackController.queue.PushBack(lItem);
					}
					break;

				case eAttackState.Outro:
					m_BossTrackController.m_TrackNodesBehind = 2;
					m_BossTrackController.m_TrackNodesAhead = 3;
					break;
			}

			if(lUpdateActiveTracksImmediately)
				m_BossTrackController.AddNodesAhead();
		}
	}

	/// <summary>
	/// Example with the default sequence: after the lane walker round, index (0+1)%2 = 1 gives
	/// ChaseIntro. When that chase ends, (1+1)%2 = 0 gives LaneWalkersIntro again.
	/// </summary>
	public void SetNextAttackState_Invoke()
	{
		m_CurrentAttackIndex = (m_CurrentAttackIndex + 1 ) % m_Sequence.Length;
		SetAttackState(m_Sequence[m_CurrentAttackIndex]);
	}

    public void IntroCameraBlend_Callback(float lTime)
    {
        CameraController.Instance.BeginUse("FollowBossLaneWalkers", lTime);
    }

    public void OutroCameraBlend_Callback(float lTime)
    {
        CameraController.Instance.BeginUse("Follow", lTime);
    }

    /// <summary>
    /// debugSkipBoss jumps straight to the reward phase instead of the first lane walker round.
    /// </summary>
    public void EndIntro_Callback()
    {
		if(!debugSkipBoss)
		{
			SetAttackState(eAttackState.LaneWalkersIntro);
		}
		else //debugSkipBoss skips to track exit
		{
			SetAttackState(eAttackState.RewardsIntro);
		}
    }

    public void EndOutro_Callback()
    {
        EndBossBattle();
    }

	public void EndSwitch_Callback()
	{
		m_BossFollowCutscene = false;
		SetAttackState(m_NextState);
	}

    /// <summary>
    /// Called by the track controller whenever it needs a piece. Chase hands out a single chase
    /// piece and then drops the track state to Idle without rebuilding, so later requests fall
    /// through to the repeating track. Rewards takes from the queue and raises OnOutroTrackPlaced
    /// once when it runs dry. Outro returns no piece.
    /// </summary>
    TrackQueueItem NextTrackPieceNeeded(BossTrackController controller)
    {
        switch(m_TrackState)
        {
            case eAttackState.Chase:
            {
                SetTrackState(eAttackState.Idle, false);

                // While the chase tutorial bit is clear, the tutorial lane item is used instead of
                // the shuffled set.
                if((m_TutorialsComplete & eTutorialTasks.Chase) == 0)
                    return m_ChaseTutorialLaneItem.CreateTrackQueueItem(m_ThemePackage.themeContext);

                int lIdx = m_ChaseIndexBag.Next();
                return m_ChaseLaneItems[lIdx].CreateTrackQueueItem(m_ThemePackage.themeContext);
            }

			case eAttackState.Rewards:
			{
				TrackQueueItem lQueueItem = controller.GetNextFromQueue();
				
				if(lQueueItem == null && !m_PlacedOutroTrack)
				{
                    if(OnOutroTrackPlaced != null)
                        OnOutroTrackPlaced(m_BossTrackController.GetEndTrackPosition());

					m_PlacedOutroTrack = true;
				}
				
				return lQueueItem;
			}

            case eAttackState.Intro:
                return controller.GetNextFromQueue();

            case eAttackState.Outro:
                return null;

            default:
                return m_RepeatingTrack.CreateTrackQueueItem(m_ThemePackage.themeContext);
        }

    }

    /// <summary>
    /// During Chase this only clears m_DoChase. ScyllaChaseMovement then pulls Scylla back and
    /// advances to the next round once m_Distance reaches zero. During Rewards it starts the Outro.
    /// </summary>
    public void ChaseEnd()
    {
        switch(m_AttackState)
        {
            case eAttackState.Chase:
                m_DoChase = false;
                break;

            case eAttackState.Rewards:
                SetAttackState(eAttackState.Outro);
                break;
        }
    }

    /// <summary>
    /// Endless-mode chase. The state is assigned directly, so no begin/end handlers run. Resetting
    /// m_ScyllaActive makes the next ScyllaChaseMovement restart the approach and attack loop.
    /// </summary>
    public void ScyllaGameChase(bool lActive)
    {
        if(lActive)
        {
			TrackSideScyllaEnd();
            InitScylla();
			
			m_AttackState 		= eAttackState.ChaseGame;
			m_FirstSpell 		= false;
			m_DoChase 			= true;
			m_ScyllaActive 		= false;
		}
		else
		{
			m_DoChase = false;
		}
    }

	public void ScyllaGameChaseReset()
    {
		m_DoChase = false;
        ResetScylla(false);
        ScyllaEnd();
		CancelChaseSpell();
        m_AttackState = eAttackState.Complete;
    }
	
    /// <summary>
    /// While chasing, m_Distance rises by deltaTime / m_ChaseDistanceTime, so with 2 s it reaches 1
    /// after 2 s and maps through the distance curve. After that, bob curves sampled at different
    /// rates add sway and distance wobble. Once the chase stops, m_Distance falls by deltaTime, one
    /// second from 1 to 0, and at zero the round ends or the endless chase resets.
    /// </summary>
    void ScyllaChaseMovement()
    {
		if(m_DoChase)
		{
			if(!m_ScyllaActive)
			{
				// Runs once per chase. It enables the collider, faces the player, and starts the
				// attack loop only if one is not already running, so it never doubles up.
				m_ScyllaActive 	 = true;
				m_ChaseDistanceTime = 2.0f;

				m_SpellIndex = 0;
				m_Distance = 0;

				m_Scylla.LookAt(MiderelController.Instance.m_MiderelTransform.position);

				m_Collider.enabled 	   = true;

				m_ScyllaAnimationManager.PlayAnimation("Broom_Cycle", false);

				if(!m_SpellActive)
				{
					Invoke("Attack_Invoke", 1);
					m_SpellActive = true;
				}
			}
			
			if(m_Distance < 1)
			{
				m_Distance += ((1.0f/m_ChaseDistanceTime) * Time.deltaTime);
				if(m_Distance >= 1)
					m_Distance = 1;
				
				m_ScyllaDistance = m_ScyllaDistanceCurve.Evaluate(m_Distance);
			}
			else
			{
				Vector3 lScyllaPosition = Vector3.zero;
				m_ScyllaTimer += Time.deltaTime;
				lScyllaPosition.y = m_ScyllaBob.Evaluate(m_ScyllaTimer) * 0.1f + 0.5f;
				lScyllaPosition.x = m_ScyllaBob.Evaluate(m_ScyllaTimer * 0.2f);
				m_ScyllaDistance = m_ScyllaDistanceCurve.Evaluate(m_Distance) + m_ScyllaBob.Evaluate(-(m_ScyllaTimer * 0.1f));
				m_ScyllaSub.localPosition = lScyllaPosition;
			}
			FollowManager.Instance.UpdateDistance(m_ScyllaDistance, m_Scylla);
		}
		else
		{
			if(m_Distance > 0)
			{
				CancelChaseSpell();
				m_Distance -= Time.deltaTime;
				FollowManager.Instance.UpdateDistance(m_ScyllaDistanceCurve.Evaluate(m_Distance), m_Scylla);
				if(m_Distance <= 0)
				{
					switch(m_AttackState)
					{
						case eAttackState.Chase:
							ScyllaEnd();
							SetNextAttackState_Invoke();
							break;
						case eAttackState.ChaseGame:
							ScyllaGameChaseReset();
							break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only acts while a spell loop is active. It cancels every named timer in the attack cycle and
	/// stops its sounds, so no cast lands after Scylla withdraws.
	/// </summary>
	void CancelChaseSpell()
	{
		if(m_SpellActive)
		{
			m_SpellActive = false;
			CancelInvoke("Laugh_Invoke");
			CancelInvoke("Attack_Invoke");
			CancelInvoke("CastSpell_Invoke");
			CancelInvoke("CastSpellParticle_Invoke");
			m_AudioCast.Stop();
			m_AudioLaugh.Stop();
			m_AudioFloorExplosion.Stop();
		}
	}

	/// <summary>
	/// Reached when a spell hits. It restarts the attack loop after 2 to 3 s, because hitting
	/// spells do not reschedule themselves in Attack_Invoke.
	/// </summary>
	void Laugh_Invoke()
    {
        m_AudioLaugh.PlayClip();

		m_ScyllaAnimationManager.PlayAnimation("Broom_Laugh", false);
		m_ScyllaAnimationManager.PlayAnimation(AnimationManager.ePLayType.Queue, "Broom_Cycle");

        Invoke("Attack_Invoke", UnityEngine.Random.Range(2.0f, 3.0f));
	}

    /// <summary>
    /// Each cast alternates hands and picks a random target position, then schedules the bolt after
    /// m_SpellDelay and the hand particles after the spell's own delay. Non-hitting spells queue
    /// the next attack here: 1 to 1.5 s for the chase spell (index 0), 1.8 to 3 s otherwise.
    /// </summary>
    void Attack_Invoke()
    {
        if(m_ScyllaSub.gameObject.activeSelf && m_SpellActive)
        {
			MiderelController.Instance.ShockState(false);
			
			m_SpellPositionIndex = UnityEngine.Random.Range(0, m_Positions.Length);
			if(m_RightHandCast)
			{
				m_ScyllaAnimationManager.PlayAnimation("Broom_Right_Cast", false);
				m_Spells[m_SpellIndex].m_HandSpell.transform.Attach(m_RightHand);	
                m_HandPos       = m_RightHand;
			}
			else
			{
				m_ScyllaAnimationManager.PlayAnimation("Broom_Left_Cast", false);
				m_Spells[m_SpellIndex].m_HandSpell.transform.Attach(m_LeftHand);
                m_HandPos = m_LeftHand;
			}
			m_RightHandCast = !m_RightHandCast;
			
			m_ScyllaAnimationManager.PlayAnimation(AnimationManager.ePLayType.CrossFadeQueue, "Broom_Cycle");

			Invoke("CastSpell_Invoke", m_SpellDelay);
			Invoke("CastSpellParticle_Invoke", m_Spells[m_SpellIndex].m_SpellParticleDelay);
			
			if(!m_Spells[m_SpellIndex].m_Hit)
			{
				if(m_SpellIndex == 0) //chase spell
					Invoke("Attack_Invoke", UnityEngine.Random.Range(1.0f, 1.5f));
				else //boss cast spell
					Invoke("Attack_Invoke", UnityEngine.Random.Range(1.8f, 3.0f));
			}
		}
    }
	
	void CastSpellParticle_Invoke()
    {
        m_Spells[m_SpellIndex].m_HandSpell.SetActive(true);
	}

    /// <summary>
    /// Places the bolt at the chosen target position shifted along z by the spell offset and aims
    /// it at the casting hand. In the endless chase the first bolt is reported to the player
    /// controller once.
    /// </summary>
    void CastSpell_Invoke()
    {
        if (m_ScyllaSub.gameObject.activeSelf && m_SpellActive)
        {

            m_Spells[m_SpellIndex].m_HandSpell.SetActive(false);

            m_AudioCast.PlayClip();
			
			Vector3 lBoltPos = m_Positions[m_SpellPositionIndex].transform.localPosition;
			lBoltPos.z += m_Spells[m_SpellIndex].m_Offset;
			m_Spells[m_SpellIndex].m_LightningBolt.transform.localPosition = lBoltPos;
            m_Spells[m_SpellIndex].m_LightningBolt.transform.LookAt(m_HandPos.position);
            m_Spells[m_SpellIndex].m_LightningBolt.SetActive(true);
			PlayExplosion();

			if(m_AttackState == eAttackState.ChaseGame && !m_FirstSpell)
			{
				m_FirstSpell = true;
				MiderelController.Instance.ScyllaChase_FirstSpell();
			}
			
			if(m_Spells[m_SpellIndex].m_Shake)
			{
			    CameraController.Instance.DoCamersShake(0.5f, 1.0f);	 	
			}

			if(m_Spells[m_SpellIndex].m_Hit)
			{
				MiderelController.Instance.ShockState(true);
				Laugh_Invoke();
			}
		}
    }

	/// <summary>
	/// Uses the first inactive explosion object. If all are still playing, no explosion or sound is
	/// produced.
	/// </summary>
	void PlayExplosion()
	{
		GameObject lRubble = null;
		for(int i=0; i < m_Spells[m_SpellIndex].m_Explosions.Length; ++i)
		{
			if(!m_Spells[m_SpellIndex].m_Explosions[i].activeSelf)
			{
				lRubble = m_Spells[m_SpellIndex].m_Explosions[i];
				break;
			}
		}
		
		if(lRubble != null)
		{
			lRubble.transform.position = m_Spells[m_SpellIndex].m_LightningBolt.transform.position;
            lRubble.SetActive(true);
			m_AudioFloorExplosion.PlayClip();
		}
	}

	/// <summary>
	/// Runs from InvokeRepeating. Waves 1 to m_LaneWalker_Count each spawn walkers and play a cast,
	/// and the next call ends the round. Example with Count 3: calls 1 to 3 spawn, call 4 ends.
	/// Ending moves to Idle first, which cancels every Invoke including this loop, and only then
	/// schedules the 2 s delay before the next round, so that delay survives.
	/// </summary>
	void DoLaneWalkerSpawn_Invoke()
	{	
		m_LaneWalkerLoopCount++;
		if(m_LaneWalkerLoopCount <= m_CurrentBossDifficulty.m_LaneWalker_Count)
		{
			if(m_SpawnLaneWalkers)
				UpdateLaneWalkerSpawns();
			m_ScyllaAnimationManager.PlayAnimation("Sky_Cast", false);
			m_ScyllaAnimationManager.PlayAnimation(AnimationManager.ePLayType.Queue, "Sky_Cycle");
            m_AudioCast.PlayClipTimed(m_AudioTime_Cast);
			m_AudioLaugh.PlayClipTimed(m_AudioTime_LaughCast);

			Invoke("LaneWalkerEndSpell_Invoke", 2.2f);
			Invoke("LaneWalkerEndSpellPsrticle_Invoke", m_Spells[m_SpellIndex].m_SpellParticleDelay);
		}
		else
		{
			m_ScyllaAnimationManager.PlayAnimation("Sky_Outro", false);
			m_AudioScream.PlayClip();

			SetAttackState(eAttackState.Idle);
			SetTrackState(eAttackState.ChaseIntro, true);
			Invoke("LaneWalkerEndAnimation_Invoke", 2.0f);
		}
	}

	/// <summary>
	/// Lane walker casts always use the left hand.
	/// </summary>
	void LaneWalkerEndSpellPsrticle_Invoke()
	{
		m_HandPos = m_LeftHand;
		m_Spells[m_SpellIndex].m_HandSpell.transform.Attach(m_HandPos);
		m_Spells[m_SpellIndex].m_HandSpell.SetActive(true);
		m_AudioSkySpell.PlayClip();
	}

	void LaneWalkerEndSpell_Invoke()
	{
		m_Spells[m_SpellIndex].m_HandSpell.SetActive(false);
	}

	void LaneWalkerEndAnimation_Invoke()
	{
		SetNextAttackState_Invoke();
	}

    /// <summary>
    /// A tap is raycast up to 100 units against layer 9 only. Any hit on that layer marks the
    /// first, then the second, boulder tutorial step. Each frame the lane markers follow their
    /// walkers through the curved world bend.
    /// </summary>
    void UpdateLaneWalkers()
    {
		ReturnFireObject lReturnFireObject = null;
        if (WasTapped)
        {
            Vector3 lPos = GetTapPosition;
            Ray ray = CameraController.Instance.mainCamera.ScreenPointToRay(lPos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100, 1 << 9))
            {
                lReturnFireObject = hit.collider.gameObject.GetComponentInParent<ReturnFireObject>();
                if ((m_TutorialsComplete & eTutorialTasks.BoulderTap1) == 0)
                    m_TutorialsComplete |= eTutorialTasks.BoulderTap1;
                else if ((m_TutorialsComplete & eTutorialTasks.BoulderTap2) == 0)
                    m_TutorialsComplete |= eTutorialTasks.BoulderTap2;
            }
        }

		for(int i=0; i < m_DestructableWalkers.Length; ++i)
		{
			if(m_DestructableWalkers[i] != null)
			{
				UISprite lTargetUI 	 = UI.Instance.GetSprite("ManagedSprite Target" + (i+1));
				MeshRenderer lMeshRenderer = m_DestructableWalkers[i].m_Mesh;
				NGUIMath.OverlayPosition(lTargetUI.transform, VacuumShaders.CurvedWorld.CurvedWorld_GlobalController.get.GetBendPoint(lMeshRenderer.bounds.center), Camera.main);
				NGUIMath.OverlayPosition(m_TutorialUI[i], VacuumShaders.CurvedWorld.CurvedWorld_GlobalController.get.GetBendPoint(m_DestructableWalkers[i].m_Root.position), Camera.main);

				// Tapping a lane's target stops the spawn loop until ReturnFireHit restarts it,
				// and starts the return flight once per walker. The slot is cleared either way, so
				// the same walker cannot be counted twice.
				if(lReturnFireObject != null && lReturnFireObject == m_DestructableWalkers[i])
				{
					CancelInvoke("DoLaneWalkerSpawn_Invoke");
					lTargetUI.gameObject.SetActive(false);
                    if(m_TutorialUI[i].gameObject.activeSelf)
                    {
                        m_TutorialUI[i].gameObject.SetActive(false);
                        Time.timeScale = 1;
                    }
					if(!lReturnFireObject.started)
					{
						lReturnFireObject.StartReturnFire(m_ReturnServeCurve, 0.5f, m_HitPosition, ReturnFireHit, ReturnFireHitFinished);

						m_AudioBoulderTap.PlayClip();
						m_NumReturned++;
					}

					m_DestructableWalkers[i] = null;
				}
			}
		}
    }

    /// <summary>
    /// Each hit resolves one returned boulder and costs one life. The life bar shows life over the
    /// tier's full life, so 3 of 5 gives 0.6. At zero the defeat plays and the battle finishes
    /// after its length. Otherwise spawning resumes after the hit animation plus 1 s, but only when
    /// no other returned boulder is still in flight.
    /// </summary>
    void ReturnFireHit(ReturnFireObject lSource)
    {
        m_NumReturned--;
        
        if (m_ScyllaLife > 0)
        {
            m_ScyllaAnimationManager.Stop();
            m_ScyllaLife--;
			
			if(m_ScyllaLife >= 0)
            	m_ScyllaLifeUI.value = (1.0f/(float)m_CurrentBossDifficulty.m_ScyllaLife) * (float)m_ScyllaLife;
			
            if (m_ScyllaLife == 0)
            {
				m_ScyllaAnimationManager.PlayAnimationInstant("Sky_Defeat");
				m_ScyllaAnimationManager.PlayAnimation(AnimationManager.ePLayType.Queue, "Sky_Hide");
				m_VortexTransform.gameObject.SetActive(true);
				m_AudioRockHit.PlayClip();
				m_AudioDefeat.PlayClip();
                Invoke("FinishBossBattle_Invoke", m_ScyllaAnimationManager.GetAnimationLength("Sky_Defeat"));
            }
            else if(m_ScyllaLife > 0)
            {
				m_ScyllaAnimationManager.PlayAnimationInstant("Sky_Hit");
				m_ScyllaAnimationManager.PlayAnimation(AnimationManager.ePLayType.Queue, "Sky_Cycle");
				m_AudioRockHit.PlayClip();
				m_AudioScyllaHit.PlayClip();
                if(m_NumReturned == 0)
                    InvokeRepeating("DoLaneWalkerSpawn_Invoke", m_ScyllaAnimationManager.GetAnimationLength("Sky_Hit") + 1, m_CurrentBossDifficulty.m_LaneWalker_LoopTime);
            }

			m_CoinStreamController.StartCoinStream(m_themedAssetPools, m_ThemePackage.themeContext, Vector3.zero, m_HitPosition, 
				m_CoinStreamSpawnRadius, m_CoinStreamSpawnVelocity, m_CoinAssetPath, m_CoinStreamRewardCount, m_CoinStreamInterval, -1);
        }
    }

    void ReturnFireHitFinished(ReturnFireObject lSource)
    {
        ReturnWalker(lSource.GetComponent<BossWalkerController>());
    }

    /// <summary>
    /// Each line draws a value from the shuffle bag. Bits 0 to 2 mark lanes and bit 3 selects a
    /// full line. A full line spawns all three lanes: marked lanes walk and the others roll, and on
    /// the last line all roll. Otherwise only marked lanes spawn with random mode. Example: 0x5
    /// spawns lanes 0 and 2, and 0xA spawns all three with lane 1 walking.
    /// </summary>
    void UpdateLaneWalkerSpawns()
    {
        bool lLastLine          = false;
        float lIntroOffset      = (m_StartLaneOffset);
        int lWalkerCount        = 0;
        int lSuffleBag          = 0;
        float lSpawnTime        = 0;
        for (int i = 0; i < m_CurrentBossDifficulty.m_LaneWalker_Lines; ++i)
        {
            if(i == m_CurrentBossDifficulty.m_LaneWalker_Lines - 1)
                lLastLine = true;
            
            lSuffleBag = m_LaneSpawnBag.Next();
            if((lSuffleBag & (0x8)) != 0)
            {
                eWalker lMode = eWalker.Walk;
                for (lWalkerCount = 0; lWalkerCount < 3; ++lWalkerCount)
                {
                    if(!lLastLine && ((lSuffleBag & (0x1 << lWalkerCount)) != 0))
                        lMode = eWalker.Walk;
                    else
                        lMode = eWalker.Roll;

                    // The delay passed is lSpawnTime plus lIntroOffset again. Lane 2 with offset 1
                    // is scheduled at 0.2 + 1 + 1 = 2.2 s, and each later line adds
                    // m_LaneWalker_Offset to the offset.
                    lSpawnTime = lWalkerCount * 0.1f + lIntroOffset;
                    
                    this.InvokeFF("SpawnWalkerInLane_Invoke", (lSpawnTime) + lIntroOffset, lWalkerCount, lLastLine, lMode);
                    m_NumSpawned++;
                }
            }
            else
            {
                for (lWalkerCount = 0; lWalkerCount < 3; ++lWalkerCount)
                {
                    if((lSuffleBag & (0x1 << lWalkerCount)) != 0)
                    {
                        lSpawnTime = lWalkerCount * 0.1f + lIntroOffset;
                        this.InvokeFF("SpawnWalkerInLane_Invoke", (lSpawnTime) + lIntroOffset, lWalkerCount, lLastLine, eWalker.Random);
                        m_NumSpawned++;
                    }
                }
            }
            lIntroOffset += m_CurrentBossDifficulty.m_LaneWalker_Offset;
        }
    }

    /// <summary>
    /// The last-line flag from UpdateLaneWalkerSpawns arrives as lDestructable, so only last-line
    /// walkers become tap targets. A target still in the lane is finished first, so each lane holds
    /// at most one. Walker speed is the player's target velocity times the tier factor.
    /// </summary>
    public void SpawnWalkerInLane_Invoke(int lLane, bool lDestructable, eWalker lWalkerMode)
    {
        float lWalkerSpeed = MiderelController.Instance.TargetVelocity * m_CurrentBossDifficulty.m_LaneWalker_Speed;
		BossWalkerController lWalker = Spawn(lLane, lWalkerSpeed, lDestructable ? m_WalkerDestructable : m_WalkerIndestructable);
        if (lDestructable)
        {
            if (m_DestructableWalkers[lLane] != null)
            {
				OnSplineWalkerFinished(m_DestructableWalkers[lLane].SplineWalkerController);
            }

            m_DestructableWalkers[lLane] = lWalker.GetComponent<ReturnFireObject>();

            UISprite lTargetUI = UI.Instance.GetSprite("ManagedSprite Target" + (lLane+1)) as UISprite;
            lTargetUI.gameObject.SetActive(true);

            if ((m_TutorialsComplete & eTutorialTasks.BoulderTap1) == 0
            || (m_TutorialsComplete & eTutorialTasks.BoulderTap2) == 0)
                m_TutorialUI[lLane].gameObject.SetActive(true);
        }
        else
        {
			ElCrocoSplineWalker lSplineWalker = lWalker.gameObject.GetComponent<ElCrocoSplineWalker>();
            lSplineWalker.Mode = lWalkerMode;
        }
    }

	/// <summary>
	/// Lanes 0, 1 and 2 sit at x = -LaneWidth, 0 and +LaneWidth. The walker spawns m_SpawnDistance
	/// behind the player's collision front along z.
	/// </summary>
	public BossWalkerController Spawn(int laneIdx, float walkerSpeed, string prefabPath)
	{
		if(MiderelController.Instance != null)
        {
            Vector3 tSpawnPos = new Vector3((laneIdx - 1) * MiderelController.Instance.LaneWidth, 
                0, MiderelController.Instance.GetMiderelCollisionFront().z - m_SpawnDistance);
            return SpawnWalker(tSpawnPos, walkerSpeed, prefabPath);
        }
        return null;
    }

    /// <summary>
    /// Dictionary.Add throws on a key already present, so a pooled walker must go through
    /// ReturnWalker before it is taken again. The speed sign follows the sign of m_SpawnDistance.
    /// </summary>
    public BossWalkerController SpawnWalker(Vector3 pos, float walkerSpeed, string resManPath)
    {
        AssetToken token;
        m_themedAssetPools.TakeAsset(resManPath, m_ThemePackage.themeContext, out token);
        BossWalkerController lWalker = token.GetCachedComponent<BossWalkerController>();
        m_ActiveWalkerTokens.Add(lWalker, token);
        lWalker.gameObject.SetActive(true);

        lWalker.speed = walkerSpeed;

        lWalker.transform.parent = m_LaneWalkerRoot.transform;
        lWalker.transform.position = pos;

        lWalker.Initialise(m_WalkerMaxDistance, OnSplineWalkerFinished);

        if (m_SpawnDistance < 0)
            lWalker.speed = Mathf.Abs(lWalker.speed) * -1;
        else
            lWalker.speed = Mathf.Abs(lWalker.speed);

        return lWalker;
    }
    
	/// <summary>
	/// Walkers not in the token map are ignored, so returning one twice does nothing the second
	/// time.
	/// </summary>
	public void ReturnWalker(BossWalkerController lWalker)
    {
        if(m_ActiveWalkerTokens.ContainsKey(lWalker))
        {
            m_ActiveWalkerTokens[lWalker].Return();
            m_ActiveWalkerTokens.Remove(lWalker);
        }
	}
    
	/// <summary>
	/// Also used as the walker's finish callback. If the walker held a target slot whose return had
	/// started, the outstanding return count is reduced, so a boulder that misses does not block
	/// spawning.
	/// </summary>
	void OnSplineWalkerFinished(BossWalkerController lWalker)
	{
		for(int i=0; i < m_DestructableWalkers.Length; ++i)
		{
			if(m_DestructableWalkers[i] != null && m_DestructableWalkers[i].SplineWalkerController == lWalker)
			{
				UISprite lTargetUI 	 = UI.Instance.GetSprite("ManagedSprite Target" + (i+1));
				lTargetUI.gameObject.SetActive(false);
				
				m_TutorialUI[i].gameObject.SetActive(false);
				
				if(m_DestructableWalkers[i].started)
				{
					m_NumReturned--;
				}	
				
				m_DestructableWalkers[i] = null;
				
				break;
			}
		}
		ReturnWalker(lWalker);
	}

	void HideAllTargetUI()
	{
		for(int i=0; i < 3; ++i)
		{
			if(m_DestructableWalkers[i] != null)
			{
				OnSplineWalkerFinished(m_DestructableWalkers[i].SplineWalkerController);
			}
			
			UISprite lTargetUI 	 = UI.Instance.GetSprite("ManagedSprite Target" + (i+1));
			lTargetUI.gameObject.SetActive(false);
			m_TutorialUI[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The keys are copied first because ReturnWalker removes entries, and changing a Dictionary
	/// while enumerating it throws.
	/// </summary>
	void ReturnAllLaneWalkers()
	{
        List<BossWalkerController> lActiveWalkers = new List<BossWalkerController>(m_ActiveWalkerTokens.Keys);
		for (int i = 0; i < lActiveWalkers.Count; ++i)
		{
            ReturnWalker(lActiveWalkers[i]);
		}
	}

    public void ResetTutorial()
    {
        User.Instance.SetSettingCloud("TutorialBoss", false);
    }
	
	public bool IsUnlocked()
	{
		return LetterPickupManager.Instance.TodayComplete;
	}

	public void TintScylla(Color lColor)
	{
		if (m_ScyllaHandler != null)
			m_ScyllaHandler.CharacterTint(lColor);
	}
	
	/// <summary>
	/// Only works in endless mode. Scylla and the vortex are placed at lPosition with Scylla hidden
	/// and scaled up until the player gets close.
	/// </summary>
	public void TrackSideScyllaStart(Vector3 lPosition)
	{
		if(GameController.Instance.state == GameController.State.Endless)
		{
			m_AttackState = eAttackState.TrackSide;

			m_TrackSideVortexTransform.position = m_Scylla.position = lPosition;
			m_ScyllaSub.gameObject.SetActive(false);
			m_ScyllaSub.localScale = Vector3.one * 1.5f;

			m_TrackSideState = eTrackSideState.Wait;
		}
	}
	
	/// <summary>
	/// Undoes the track-side setup only if that appearance is still current.
	/// </summary>
	public void TrackSideScyllaEnd()
	{
		if(m_AttackState == eAttackState.TrackSide)
		{
			m_AttackState = eAttackState.Idle;
			m_ScyllaSub.localScale = Vector3.one;
			ResetScylla(false);
			m_ScyllaAnimationManager.Stop();
			m_TrackSideVortexTransform.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Example: with Scylla at z = 100 and m_Distance_Appear 40, she appears once the player's
	/// front passes z = 60, and stays in Appear after that.
	/// </summary>
	void TrackSideUpdate()
	{
		Vector3 lMiderelPos = MiderelController.Instance.GetMiderelCollisionFront();
		
		m_Scylla.localRotation = Quaternion.LookRotation(lMiderelPos - m_Scylla.position);
		
		switch(m_TrackSideState)
		{
			case eTrackSideState.Wait:
				if(lMiderelPos.z > m_Scylla.position.z - m_Distance_Appear)
				{
					m_ScyllaSub.gameObject.SetActive(true);
		            m_ScyllaAnimationManager.PlayAnimation("Broom_VortexEntrance", false);
		            m_TrackSideVortexTransform.gameObject.SetActive(true);
		            m_AudioVortex.PlayClip();
					m_AudioLaugh.PlayClipTimed(1);
					m_TrackSideState = eTrackSideState.Appear;
				}
				break;
				
			case eTrackSideState.Appear:
				break;
		}
	}

    public void AddDeathMetrics(Dictionary<string, string> metrics)
    {
        Debug.LogWarning("TODO - Death metrics when dying in boss battle");
    }

    [Serializable]
    public class ScyllaSpell
    {
		public GameObject	m_LightningBolt;
        public GameObject   m_HandSpell;
        public GameObject[] m_Explosions;
		public float		m_SpellParticleDelay; 
		public bool 		m_Hit;
        public bool         m_Pulse;
		public bool 		m_Shake;
		public float		m_Offset;
	}

	/// <summary>
	/// One tier of lane walker rounds. The shuffle bag values are lane bitmasks read by
	/// UpdateLaneWalkerSpawns.
	/// </summary>
	[Serializable]
	public class BossDifficulty
	{
		public int		m_ScyllaLife;
		[Tooltip("Time for each itteration")]
		public float	m_LaneWalker_LoopTime;
		[Tooltip("Number of itterations before moving to the next mode")]
		public int		m_LaneWalker_Count;
		[Tooltip("Speed factor of Miderel's speed. Must be greater than 1")]
		public float	m_LaneWalker_Speed;
		[Tooltip("Time before following line of lanewalkers will be spawned")]
		public float	m_LaneWalker_Offset;
		[Tooltip("Number of lines of lanewalkers to use from the shuffle bag")]
		public int		m_LaneWalker_Lines;
		[Tooltip("Number of times to play this difficulty")]
		public int		m_TimesToPlay;

		public int[]	m_LaneWalker_LaneSuffleBag;
	}

    [Serializable]
    public class TrackDef
    {
        [ResManAsset("Prefabs/Track Prefabs/", ".prefab")]
        public string		trackPrefabPath;

        [ResManAsset("Prefabs/Track Layers/LaneItems/Boss", ".prefab")]
        public string 		laneitem;

        [ResManAsset("Prefabs/Track Layers/Base Meshes", ".prefab", null, new string[] { "Boss", "Core" })]
        public string 		baseMesh;

        [ResManAsset("Prefabs/Track Layers/Decorations", ".prefab", null, new string[] { "Boss", "Core" })]
        public string 		decoration;

		/// <summary>
		/// Copies the four asset paths and theme, and sets the piece speed to zero.
		/// </summary>
		public void Set(ResourceMan.Context themeContext, TrackQueueItem target)
		{
			target.speed = 0;
			target.themeContext = themeContext;
			target.baseMesh 		= baseMesh;
			target.decoration 		= decoration;
			target.laneitem			= laneitem;
			target.trackPrefabPath	= trackPrefabPath;
		}

        public TrackQueueItem CreateTrackQueueItem(ResourceMan.Context themeContext)
        {
            TrackQueueItem lTrackQueueItem = new TrackQueueItem();
			Set(themeContext, lTrackQueueItem);
            return lTrackQueueItem;
        }
    }

    public enum eAttackState
    {
        Intro,
        LaneWalkersIntro,
        LaneWalkers,
        ChaseIntro,
        Chase,
        Rewards,
        Outro,
        Idle,
        Complete,
		Switch,
        RewardsIntro,
        ChaseGame,
		TrackSide,
    }

	enum eTrackSideState
	{
		Wait,
		Appear,
		Laugh,
	}

    /// <summary>
    /// All covers bits 0 to 7, which is 0xFF. Only bits 0 to 2 have named steps.
    /// </summary>
    [FlagsAttribute]
    enum eTutorialTasks
    {
        All             = (0x1 << 0) | (0x1 << 1) | (0x1 << 2) | (0x1 << 3) | (0x1 << 4) | (0x1 << 5) | (0x1 << 6) | (0x1 << 7),
        BoulderTap1     = (0x1 << 0),
        BoulderTap2     = (0x1 << 1),
        Chase           = (0x1 << 2),
    }

	#region Debug Menu
	private void Debug_Menu()
	{
    }
    #endregion
}

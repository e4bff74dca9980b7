/*
 * Runs one player runner through a per-frame Update loop. Each frame counts down invulnerability,
 * polls for the save me screen, reads one swipe, eases speed towards a target, eases the lane
 * offset, integrates jump height, resizes the trigger box, moves the transform and credits whole
 * new metres. Crash stops the loop and leaves the runner Damaged; UpdateSaveMePending then waits
 * for the death screen and cutscene to finish before the save me screen shows, and the SaveMe
 * resume methods restart it from the respawn point. The PickupManager singleton decides flying,
 * double jump, invincibility and the score doubling, so pickup state changes movement without any
 * call here.
 */
using System;
using UnityEngine;

/// <summary>
/// The runner. It moves its own transform along world +z at CurrentVelocity, in one of three lanes
/// (LaneWidth apart, centred on the track's x), jumping, ducking and slamming on swipes. Its trigger
/// box dies on obstacles. It keeps the run's distance and score multiplier, and receives the pickup
/// messages that PickupManager broadcasts (PickupCallback_Type(bool), PickupCollect_Type(PickupBase)).
/// </summary>
public class MiderelController : SingletonMonoBehaviour<MiderelController>
{
    /// <summary>
    /// Input is read only in Endless and Boss, and Crash acts only in those two states. Crash sets
    /// Damaged, RunEnd sets Asleep and EndBoss sets Cutscene.
    /// </summary>
    public enum eState
    {
        Asleep,
        Cutscene,
        Endless,
        Boss,
        Damaged,
    }

    /// <summary>
    /// ControlState values besides the eState ones.
    /// </summary>
    public static class EMiderelControlState
    {
        /// <summary>
        /// Minus one sits outside the eState values, which run from zero to four, so the getter can
        /// return it without clashing with a state.
        /// </summary>
        public const int Disabled = -1;
    }

    /// <summary>
    /// Raised through CharacterActionCallback. Jump and Duck fire when the move starts. Land and
    /// Slam fire only on touching down, so a slam is reported at its landing, not when it begins.
    /// </summary>
    public enum eAction
    {
        Jump,
        Land,
        Duck,
        Slam,
    }

    [Header("~ Transforms ~")]
    public Transform m_MiderelTransformRoot;
    public Transform m_MiderelTransform;
    public Transform m_MiderelAnimationTransform;
    public Transform m_CharacterAnchor;
    public GameObject m_CutsceneMysteryBox;

    [Header("~ Speed ~")]
    [SerializeField] private float m_MinVelocity = 15.0f;
    [SerializeField] private float m_MaxVelocity = 30.0f;
    [SerializeField] private float m_Acceleration = 10.0f;
    /// <summary>
    /// Converts raw z travel into metres. With 0.5, 100 units of travel give Distance 50.
    /// </summary>
    [SerializeField] private float m_DistanceScale = 0.5f;

    [Header("~ Movement ~")]
    [SerializeField] private float m_LaneWidth = 2.5f;
    [SerializeField] private float m_LaneChangeSpeed = 15.0f;
    [SerializeField] private float m_JumpHeight = 2.6f;
    /// <summary>
    /// Jump and UpdateHeight derive both launch speed and gravity from these two values. With 2.6
    /// and 0.75, launch is 4 * 2.6 / 0.75 = 13.87 and gravity is 8 * 2.6 / 0.5625 = 36.98. The peak
    /// comes at 0.375 s at 2.6 height, and the runner lands at 0.75 s.
    /// </summary>
    [SerializeField] private float m_JumpTime = 0.75f;
    [SerializeField] private float m_DuckTime = 0.8f;
    /// <summary>
    /// Only sets the starting downward speed of a slam; gravity keeps adding to it until landing.
    /// </summary>
    [SerializeField] private float m_SlamSpeed = 30.0f;
    [SerializeField] private float m_FlyClimbSpeed = 8.0f;

    [Header("~ Collision ~")]
    [SerializeField] private Vector3 m_StandSize = new Vector3(0.8f, 1.8f, 0.8f);
    /// <summary>
    /// Ducking shrinks only the box height; width and depth stay at m_StandSize.
    /// </summary>
    [SerializeField] private float m_DuckHeight = 0.8f;
    /// <summary>
    /// Set by ResetToSpawnPoint and counted down in Update even while the runner is stopped.
    /// </summary>
    [SerializeField] private float m_RespawnInvulnerableTime = 2.0f;

    [Header("~ Boosts ~")]
    public float m_SkyCoins_Height = 6.0f;
    public float m_BoostStartBaseVelocity = 40.0f;
    /// <summary>
    /// Trollcopter flight targets RocketBoostSpeed and the boost start targets
    /// m_BoostStartBaseVelocity; both are reached at three times the normal acceleration.
    /// </summary>
    public float m_RocketBoostSpeed = 35.0f;

    [Header("~ Score ~")]
    [SerializeField] private int m_ScorePerMetre = 1;
    /// <summary>
    /// Popups come at 500, 1000 and so on; ResetDistance moves the threshold back to the first
    /// interval.
    /// </summary>
    [SerializeField] private float m_DistancePopupInterval = 500.0f;

    public event Action<eAction> CharacterActionCallback;

    private eState m_State = eState.Asleep;
    private bool m_ControlsEnabled = true;
    private bool m_Running;
    private BoxCollider m_Collider;

    private float m_TrackX;
    private float m_FloorY;
    /// <summary>
    /// Kept between 0 and 2 by the swipe clamps, and set to 1 (the centre) by every reset.
    /// </summary>
    private int m_Lane = 1;
    /// <summary>
    /// Eased towards the lane's offset each frame. Setting m_Lane alone makes the runner slide, not
    /// jump, into place.
    /// </summary>
    private float m_LaneX;
    private float m_Height;
    private float m_VerticalVelocity;
    private bool m_OnGround = true;
    /// <summary>
    /// Jumps taken since the runner last touched down or flew; Jump compares it with one, or two
    /// under DoubleJump.
    /// </summary>
    private int m_JumpsUsed;
    private float m_DuckTimeLeft;
    private bool m_Slamming;

    private float m_CurrentVelocity;
    private float m_TargetVelocity;
    /// <summary>
    /// Distance moved this frame. It is zeroed at the start of each Update, so it reads zero on any
    /// frame the runner is not running.
    /// </summary>
    private float m_CurrentVelocityDelta;
    private float m_DistanceUnscaled;
    /// <summary>
    /// Whole metres already credited, so UpdateScore adds only the difference.
    /// </summary>
    private int m_ScoredMetres;
    private float m_NextDistancePopup;
    private int m_SessionScoreMultiplier = 1;

    private bool m_HasRespawnPoint;
    private float m_RespawnZ;
    private float m_InvulnerableTimeLeft;
    private bool m_SaveMePending;
    private bool m_HudInitialised;

    #region Properties
    public eState MiderelState
    {
        get { return m_State; }
    }

    /// <summary>
    /// Takes an eState value, which sets MiderelState and enables the controls, or
    /// EMiderelControlState.Disabled, which only switches the controls off.
    /// </summary>
    public int ControlState
    {
        // Reports Disabled whenever controls are off, whatever m_State holds.
        get { return m_ControlsEnabled ? (int)m_State : EMiderelControlState.Disabled; }
        set
        {
            if (value == EMiderelControlState.Disabled)
            {
                m_ControlsEnabled = false;
            }
            else
            {
                // The int is cast without a range check.
                m_State = (eState)value;
                m_ControlsEnabled = true;
            }
        }
    }

    public bool GameRunning
    {
        get { return m_Running; }
    }

    public bool OnGround
    {
        get { return m_OnGround; }
    }

    public Vector3 FloorPosition
    {
        get
        {
            Vector3 lPosition = transform.position;
            lPosition.y = m_FloorY;
            return lPosition;
        }
    }

    /// <summary>
    /// Lane and jump offset from the track's centre line.
    /// </summary>
    public Vector3 InterpolatedLanePosition
    {
        get { return new Vector3(m_LaneX, m_Height, 0.0f); }
    }

    public Transform StandCollisionPoint
    {
        get { return m_MiderelTransform; }
    }

    public float LaneWidth { get { return m_LaneWidth; } }
    public float MinVelocity { get { return m_MinVelocity; } }
    public float MaxVelocity { get { return m_MaxVelocity; } }
    public float CurrentVelocity { get { return m_CurrentVelocity; } }
    public float CurrentVelocityDelta { get { return m_CurrentVelocityDelta; } }
    public float DistanceScale { get { return m_DistanceScale; } }
    public float DistanceUnscaled { get { return m_DistanceUnscaled; } }

    /// <summary>
    /// Distance of the run in metres.
    /// </summary>
    public float Distance { get { return m_DistanceUnscaled * m_DistanceScale; } }

    public float TargetVelocity
    {
        get { return m_TargetVelocity; }
        set { m_TargetVelocity = value; }
    }

    public float NormalisedSpeed
    {
        // InverseLerp clamps to 0..1. At 22.5 with 15 and 30 it gives 0.5; during a 40-speed boost
        // it stays at 1.
        get { return Mathf.InverseLerp(m_MinVelocity, m_MaxVelocity, m_CurrentVelocity); }
    }

    /// <summary>
    /// The session multiplier, doubled while the score multiplier pickup runs.
    /// </summary>
    public int CurrentScoreMultiplier
    {
        get
        {
            int lMultiplier = m_SessionScoreMultiplier;
            if (SingletonMonoBehaviour<PickupManager>.Instance.ScoreMultipler)
            {
                // A session multiplier of 3 reads as 6 while the pickup runs.
                lMultiplier *= 2;
            }
            return lMultiplier;
        }
    }

    private bool Flying
    {
        get
        {
            PickupManager lPickups = SingletonMonoBehaviour<PickupManager>.Instance;
            // BossPickups pauses pickups during a boss, so a paused boost start stops counting as
            // flight.
            return lPickups.Trollcopter || (lPickups.IsPickupEnabled(ePickups.BoostStart) && !lPickups.PickupPaused(ePickups.BoostStart));
        }
    }

    private bool Invulnerable
    {
        get
        {
            // Any one of the three makes Crash return without effect.
            return m_InvulnerableTimeLeft > 0.0f || Flying || SingletonMonoBehaviour<PickupManager>.Instance.Invincibility;
        }
    }
    #endregion

    #region Mono
    public override void Awake()
    {
        base.Awake();

        // The character hangs below the runner: root, character, animation, then the anchor models attach to.
        AttachBelow(m_MiderelTransformRoot, transform);
        AttachBelow(m_MiderelTransform, transform);
        AttachBelow(m_MiderelAnimationTransform, m_MiderelTransform);
        AttachBelow(m_CharacterAnchor, m_MiderelAnimationTransform);
        // Ensures a child named PickupEffects exists under the anchor, creating an empty one if
        // needed.
        if (m_CharacterAnchor.Find("PickupEffects") == null)
        {
            Generic.ObjectAttach(new GameObject("PickupEffects").transform, m_CharacterAnchor);
        }

        m_Collider = GetComponent<BoxCollider>();
        if (m_Collider == null)
        {
            m_Collider = gameObject.AddComponent<BoxCollider>();
        }
        // Obstacles and respawn zones reach the runner through OnTriggerEnter on this box, which
        // UpdateCollider resizes every frame.
        m_Collider.isTrigger = true;
        gameObject.layer = (int)GameController.GameLayers.Miderel;
        UpdateCollider();

        // Until a boss or a reset changes it, the runner accelerates towards the minimum speed.
        m_TargetVelocity = m_MinVelocity;
    }

    private static void AttachBelow(Transform pChild, Transform pParent)
    {
        // Leaves a transform where it is if it already sits anywhere under the parent, so a
        // hierarchy built in the editor is not reparented.
        if (pChild != pParent && !pChild.IsChildOf(pParent))
        {
            Generic.ObjectAttach(pChild, pParent);
        }
    }

    public void Start()
    {
        SingletonMonoBehaviour<GameController>.Instance.OnRunWillStart += OnRunWillStart;
    }

    private void Update()
    {
        float lDeltaTime = Time.deltaTime;
        // Zeroed before the running check, so consumers see no movement on frames that return
        // early.
        m_CurrentVelocityDelta = 0.0f;

        if (m_InvulnerableTimeLeft > 0.0f)
        {
            m_InvulnerableTimeLeft -= lDeltaTime;
        }

        // Checked before the running check, because Crash stops the runner yet the save me screen
        // still has to open.
        if (m_SaveMePending)
        {
            UpdateSaveMePending();
        }

        if (!m_Running)
        {
            return;
        }

        // Movement goes on whenever running; only swipes depend on controls and state.
        if (m_ControlsEnabled && (m_State == eState.Endless || m_State == eState.Boss))
        {
            UpdateInput();
        }

        bool lFlying = Flying;
        float lTarget = m_TargetVelocity;
        float lAcceleration = m_Acceleration;
        if (lFlying)
        {
            lTarget = SingletonMonoBehaviour<PickupManager>.Instance.Trollcopter ? m_RocketBoostSpeed : m_BoostStartBaseVelocity;
            lAcceleration *= 3.0f;
        }
        // MoveTowards never overshoots. From 0 to 15 at 10 per second takes 1.5 s; while flying,
        // the rate is 30 per second.
        m_CurrentVelocity = Mathf.MoveTowards(m_CurrentVelocity, lTarget, lAcceleration * lDeltaTime);
        m_CurrentVelocityDelta = m_CurrentVelocity * lDeltaTime;
        m_DistanceUnscaled += m_CurrentVelocityDelta;

        m_LaneX = Mathf.MoveTowards(m_LaneX, (m_Lane - 1) * m_LaneWidth, m_LaneChangeSpeed * lDeltaTime);
        UpdateHeight(lFlying, lDeltaTime);

        if (m_DuckTimeLeft > 0.0f)
        {
            m_DuckTimeLeft -= lDeltaTime;
        }
        UpdateCollider();

        Vector3 lPosition = transform.position;
        // x and y are rebuilt from the track values each frame, while z accumulates, so only z
        // carries the run's progress.
        transform.position = new Vector3(m_TrackX + m_LaneX, m_FloorY + m_Height, lPosition.z + m_CurrentVelocityDelta);

        UpdateScore();
    }
    #endregion

    #region Movement
    /// <summary>
    /// Only one gesture is handled per frame, in the order left, right, up, down.
    /// </summary>
    private void UpdateInput()
    {
        InputController lInput = SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController;

        if (lInput.WasActivated(InputController.State.SwipeLeft))
        {
            m_Lane = Mathf.Max(0, m_Lane - 1);
        }
        else if (lInput.WasActivated(InputController.State.SwipeRight))
        {
            m_Lane = Mathf.Min(2, m_Lane + 1);
        }
        else if (lInput.WasActivated(InputController.State.SwipeUp))
        {
            Jump();
        }
        else if (lInput.WasActivated(InputController.State.SwipeDown))
        {
            Duck();
        }
    }

    private void Jump()
    {
        int lMaxJumps = SingletonMonoBehaviour<PickupManager>.Instance.DoubleJump ? 2 : 1;
        // Without DoubleJump, a ground jump sets the count to 1, so air jumps are refused. With
        // it, one air jump raises the count to 2 and a third is refused. After a flight ends the
        // count is 0, so one jump in the air is allowed while falling.
        if (Flying || (!m_OnGround && m_JumpsUsed >= lMaxJumps))
        {
            return;
        }

        if (m_OnGround)
        {
            m_JumpsUsed = 0;
        }
        m_JumpsUsed++;
        m_OnGround = false;
        m_Slamming = false;
        // A jump cancels a slam and a duck, so the box returns to standing height at once.
        m_DuckTimeLeft = 0.0f;
        // Launch speed that peaks at m_JumpHeight half way through m_JumpTime.
        m_VerticalVelocity = 4.0f * m_JumpHeight / m_JumpTime;
        PlayAnimation("Jump");
        DoAction(eAction.Jump);
    }

    private void Duck()
    {
        if (Flying)
        {
            return;
        }

        // On the ground a swipe down shrinks the box for m_DuckTime. In the air it turns into a
        // slam, and no action fires until the landing.
        if (m_OnGround)
        {
            m_DuckTimeLeft = m_DuckTime;
            PlayAnimation("Duck");
            DoAction(eAction.Duck);
        }
        else
        {
            m_Slamming = true;
            m_VerticalVelocity = -m_SlamSpeed;
            PlayAnimation("Slam");
        }
    }

    private void UpdateHeight(bool pFlying, float pDeltaTime)
    {
        if (pFlying)
        {
            // Flight overrides gravity: height eases towards sky height at m_FlyClimbSpeed, and
            // the jump count keeps being cleared.
            m_Height = Mathf.MoveTowards(m_Height, m_SkyCoins_Height, m_FlyClimbSpeed * pDeltaTime);
            m_OnGround = false;
            m_VerticalVelocity = 0.0f;
            m_JumpsUsed = 0;
            return;
        }

        if (m_OnGround)
        {
            return;
        }

        float lGravity = 8.0f * m_JumpHeight / (m_JumpTime * m_JumpTime);
        // Velocity is updated before height, so height uses this frame's velocity.
        m_VerticalVelocity -= lGravity * pDeltaTime;
        m_Height += m_VerticalVelocity * pDeltaTime;
        // Landing clamps to the floor, so a fast slam cannot sink below it; the floor height
        // itself is m_FloorY.
        if (m_Height <= 0.0f)
        {
            m_Height = 0.0f;
            m_VerticalVelocity = 0.0f;
            m_OnGround = true;
            m_JumpsUsed = 0;
            PlayAnimation("Run");
            DoAction(m_Slamming ? eAction.Slam : eAction.Land);
            m_Slamming = false;
        }
    }

    private void UpdateCollider()
    {
        // The centre is half the height, so the box's base stays at the runner's origin: 0.9 when
        // standing at 1.8, and 0.4 when ducking at 0.8.
        float lHeight = m_DuckTimeLeft > 0.0f ? m_DuckHeight : m_StandSize.y;
        m_Collider.size = new Vector3(m_StandSize.x, lHeight, m_StandSize.z);
        m_Collider.center = new Vector3(0.0f, lHeight * 0.5f, 0.0f);
    }

    private void DoAction(eAction pAction)
    {
        if (CharacterActionCallback != null)
        {
            CharacterActionCallback(pAction);
        }
    }

    public Vector3 GetMiderelCollisionFront()
    {
        // Half the box depth ahead of the runner, which is 0.4 with the default size.
        return transform.position + new Vector3(0.0f, 0.0f, m_StandSize.z * 0.5f);
    }

    public void PlayAnimation(string pName)
    {
        CharacterHandler lCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterHandler;
        if (lCharacter != null)
        {
            // Does nothing when no character handler is current.
            lCharacter.m_AnimationManager.PlayAnimation(pName, true);
        }
    }

    /// <summary>
    /// Puts the runner on the track at pPosition, which also becomes the floor height. With
    /// pResetLane the runner is centred on the track there; otherwise it keeps its lane.
    /// </summary>
    public void SetPositionAndOrientation(Vector3 pPosition, bool pResetLane = false)
    {
        // Without pResetLane, pPosition.x is ignored and the runner keeps its track centre and
        // lane offset. The jump count and slam flag are not cleared here.
        if (pResetLane)
        {
            m_TrackX = pPosition.x;
            m_Lane = 1;
            m_LaneX = 0.0f;
        }
        m_FloorY = pPosition.y;
        m_Height = 0.0f;
        m_VerticalVelocity = 0.0f;
        m_OnGround = true;
        m_DuckTimeLeft = 0.0f;
        transform.position = new Vector3(m_TrackX + m_LaneX, m_FloorY, pPosition.z);
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Puts the character back in place on the runner after a cutscene has moved it.
    /// </summary>
    public void SetInitialPositionAndRotation(Vector3 pLocalPosition, Quaternion pLocalRotation)
    {
        m_MiderelTransform.localPosition = pLocalPosition;
        m_MiderelTransform.localRotation = pLocalRotation;
    }

    public void ResetCamera()
    {
        SingletonMonoBehaviour<CameraController>.Instance.Snap();
    }

    public void ResetDistance()
    {
        m_DistanceUnscaled = 0.0f;
        m_ScoredMetres = 0;
        m_NextDistancePopup = m_DistancePopupInterval;
        SingletonMonoBehaviour<UI>.Instance.m_Distance = 0;
    }

    public void ResetVelocity()
    {
        m_CurrentVelocity = 0.0f;
        m_CurrentVelocityDelta = 0.0f;
        // A run then accelerates from standing: at 10 per second it reaches the minimum of 15
        // after 1.5 s.
        m_TargetVelocity = m_MinVelocity;
    }

    public void ClearRespawnPoint()
    {
        m_HasRespawnPoint = false;
    }

    /// <summary>
    /// With pResume the runner carries on at its current speed and lane (after a boss or a cutscene);
    /// otherwise it starts from standing in the centre lane.
    /// </summary>
    public void StartRunning(bool pResume = false)
    {
        // The lane index resets but m_LaneX does not, so a runner stopped in a side lane slides
        // back to the centre. The target speed is left as it was.
        if (!pResume)
        {
            m_CurrentVelocity = 0.0f;
            m_Lane = 1;
            m_JumpsUsed = 0;
        }
        m_State = eState.Endless;
        m_ControlsEnabled = true;
        m_Running = true;
        PlayAnimation("Run");
    }
    #endregion

    #region Score
    private void UpdateScore()
    {
        // Only whole metres count. With Distance 12.7 and 10 already scored, 3 new metres are
        // added, worth 3 * m_ScorePerMetre.
        int lMetres = Mathf.FloorToInt(Distance);
        if (lMetres > m_ScoredMetres)
        {
            int lNewMetres = lMetres - m_ScoredMetres;
            m_ScoredMetres = lMetres;

            UISingletonScreen<HUDEndlessPage>.Instance.AddScoreMultiplier(lNewMetres * m_ScorePerMetre);
            SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_distance, lNewMetres);
            SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_noGoldRun, lNewMetres);
            SingletonMonoBehaviour<UI>.Instance.m_Distance = lMetres;
            UILabel lDistanceLabel = UISingletonScreen<HUDEndlessPage>.Instance.GetLabel("ManagedLabel HUDDistance");
            if (lDistanceLabel != null)
            {
                lDistanceLabel.text = lMetres.ToString();
            }

            // Popups are shown only in Endless, and the threshold moves up by one interval at most
            // per frame.
            if (lMetres >= m_NextDistancePopup && m_State == eState.Endless)
            {
                m_NextDistancePopup += m_DistancePopupInterval;
                UISingletonScreen<HUDEndlessPage>.Instance.ShowDistance(lMetres);
            }
        }
    }

    public void IncrementSessionScoreMultiplier(int pAmount)
    {
        m_SessionScoreMultiplier += pAmount;
    }

    public void ResetSessionScoreMultipler()
    {
        m_SessionScoreMultiplier = 1;
    }
    #endregion

    #region Run flow
    /// <summary>
    /// Everything a run counts starts again when the intro begins.
    /// </summary>
    private void OnRunWillStart(ResourceMan.Context pTheme)
    {
        HUDEndlessPage lHud = UISingletonScreen<HUDEndlessPage>.Instance;
        // HUD initialisation happens once across runs; the resets happen at every run start.
        if (!m_HudInitialised)
        {
            lHud.Initialise();
            m_HudInitialised = true;
        }
        lHud.Reset();
        lHud.ResetMetrics();
        lHud.UpdateScoreMultiplier();

        UISingletonScreen<SaveMeScreen>.Instance.Reset();
        SingletonMonoBehaviour<LetterPickupManager>.Instance.ResetPerRunValues();

        // The runner stays stopped until StartRunning is called.
        m_Running = false;
        m_SaveMePending = false;
        m_InvulnerableTimeLeft = 0.0f;
        ResetVelocity();
        ResetDistance();
    }

    private void OnTriggerEnter(Collider pOther)
    {
        int lLayer = pOther.gameObject.layer;
        if (lLayer == (int)GameController.GameLayers.RespawnZones)
        {
            m_HasRespawnPoint = true;
            // Stores the runner's own z on entering the zone, not the zone's position, as the
            // point to return to.
            m_RespawnZ = transform.position.z;
            return;
        }

        if (lLayer == (int)GameController.GameLayers.Obstacle || lLayer == (int)GameController.GameLayers.ObstacleTrigger)
        {
            Crash();
        }
    }

    /// <summary>
    /// The runner hits something. Outside a boss the game goes to Death; in the boss Scylla is told.
    /// Either way the death cutscene plays and then the save me screen shows.
    /// </summary>
    public void Crash()
    {
        // Once a crash has happened, m_Running is false, so further triggers in the same frame are
        // ignored.
        if (!m_Running || Invulnerable || (m_State != eState.Endless && m_State != eState.Boss))
        {
            return;
        }

        m_Running = false;
        m_State = eState.Damaged;
        m_CurrentVelocity = 0.0f;
        m_CurrentVelocityDelta = 0.0f;
        m_DuckTimeLeft = 0.0f;
        UpdateCollider();

        m_SaveMePending = true;
        UISingletonScreen<DeathCutsceneScreen>.Instance.ShowMenu();

        // Branches on the game controller's state, not on the runner's own eState.
        if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Boss)
        {
            SingletonMonoBehaviour<Scylla>.Instance.PlayerDamaged();
        }
        else
        {
            SingletonMonoBehaviour<GameController>.Instance.Death();
        }
    }

    private void UpdateSaveMePending()
    {
        // Waits for both the death cutscene screen to leave the stack and the cutscene to stop
        // playing.
        if (!UIScreen.IsScreenInStack(UISingletonScreen<DeathCutsceneScreen>.Instance) && !SingletonMonoBehaviour<CutsceneManager>.Instance.IsPlaying)
        {
            m_SaveMePending = false;
            UISingletonScreen<SaveMeScreen>.Instance.ShowMenu();
        }
    }

    public void DeathCutscene()
    {
        PlayAnimation("Death");
        // The cutscene's objects are placed at the runner so the death plays where it happened.
        SingletonMonoBehaviour<CutsceneManager>.Instance.SetObjectsPosition(transform.position);
        SingletonMonoBehaviour<CutsceneManager>.Instance.PlayCutscene("Death");
    }

    /// <summary>
    /// Back to the respawn point (or where the runner stands), on the floor in the centre lane, with the
    /// lane items reset and a short spell of invulnerability.
    /// </summary>
    public void ResetToSpawnPoint()
    {
        Vector3 lPosition = transform.position;
        // Only ever moves the runner back. At z 1200 with a respawn at 1150, the raw distance
        // drops by 50, or 25 metres at scale 0.5. m_ScoredMetres is not lowered, so those 25
        // metres are not credited again.
        if (m_HasRespawnPoint && m_RespawnZ < lPosition.z)
        {
            // Raw distance follows z, so the track keeps finding the runner where it is.
            m_DistanceUnscaled -= lPosition.z - m_RespawnZ;
            lPosition.z = m_RespawnZ;
        }
        lPosition.y = m_FloorY;
        SetPositionAndOrientation(lPosition, false);
        // The lane index goes to the centre while the offset is kept, so the runner slides back to
        // the middle after resuming.
        m_Lane = 1;
        m_SaveMePending = false;
        m_InvulnerableTimeLeft = m_RespawnInvulnerableTime;
        SetInitialPositionAndRotation(Vector3.zero, Quaternion.identity);
        SingletonMonoBehaviour<GameController>.Instance.ResetLaneItemsNextFixedUpdate();
        ResetCamera();
    }

    public void SaveMeResumeGame()
    {
        ResetToSpawnPoint();
        // StartRunning without resume brings the speed back to zero and sets Endless; the boss
        // resume below then overwrites that state with Boss.
        StartRunning();
        SingletonMonoBehaviour<GameController>.Instance.SaveMeResume();
    }

    public void SaveMeBossResumeGame()
    {
        ResetToSpawnPoint();
        StartRunning();
        m_State = eState.Boss;
        SingletonMonoBehaviour<Scylla>.Instance.SaveMeBossResumeGame();
    }

    /// <summary>
    /// The run is over: the runner stops, the coins go to the wallet and the best score and run count
    /// are saved.
    /// </summary>
    public void RunEnd()
    {
        m_Running = false;
        m_SaveMePending = false;
        m_State = eState.Asleep;

        HUDEndlessPage lHud = UISingletonScreen<HUDEndlessPage>.Instance;
        User lUser = SingletonMonoBehaviour<User>.Instance;
        if (lHud.Coins > 0)
        {
            lUser.IncrementSettingCloud("Currency_Coins", lHud.Coins);
        }
        if (lHud.Score > lUser.BestScore)
        {
            lUser.SetSettingCloud("BestScore", lHud.Score);
        }
        lUser.IncrementSettingCloud("NumberOfRuns", 1);

        lHud.EndGame();
    }
    #endregion

    #region Boss
    /// <summary>
    /// Stands the runner at the start of the boss track for the boss intro.
    /// </summary>
    public void StartBoss()
    {
        m_Running = false;
        m_CurrentVelocity = 0.0f;
        // Resets the lane, so the boss start x becomes the new track centre.
        SetPositionAndOrientation(SingletonMonoBehaviour<Scylla>.Instance.m_BossTrackStartPosition, true);
        ResetCamera();
    }

    public void BeginBoss(float pStartVelocity, float pTargetVelocity)
    {
        m_CurrentVelocity = pStartVelocity;
        // The runner eases from pStartVelocity to pTargetVelocity at the normal acceleration.
        m_TargetVelocity = pTargetVelocity;
        m_Running = true;
        PlayAnimation("Run");
    }

    /// <summary>
    /// Stops the runner at the boss outro's position for the outro cutscene.
    /// </summary>
    public void EndBoss(Vector3 pPosition)
    {
        m_Running = false;
        m_CurrentVelocity = 0.0f;
        m_State = eState.Cutscene;
        // With a reset lane, the outro's x becomes the track centre.
        SetPositionAndOrientation(pPosition, true);
    }

    /// <summary>
    /// Timed pickups are held for the length of the boss.
    /// </summary>
    public void BossPickups(bool pBossActive)
    {
        SingletonMonoBehaviour<PickupManager>.Instance.PausePickups(pBossActive);
    }

    public void ShockState(bool pShocked)
    {
        PlayAnimation(pShocked ? "Shock" : "Run");
    }

    public void ScyllaChase_FirstSpell()
    {
        PlayAnimation("LookBack");
    }

    /// <summary>
    /// The flight's length: the runner speeds up from its current speed towards the boost speed (at
    /// the flight's acceleration) and keeps that speed for the rest of the duration.
    /// </summary>
    public void CalculateStartBoostDistances(float pDuration, out float pLength)
    {
        float lAcceleration = m_Acceleration * 3.0f;
        // Starting from 20 with a boost speed of 40 and acceleration 30, the ramp takes 0.667 s
        // and covers (20 + 40) / 2 * 0.667 = 20. For a 3 s duration the length is 20 + 2.333 * 40
        // = 93.3 raw units. The ramp time is capped at the duration, and a runner faster than the
        // boost speed ramps down instead.
        float lRampTime = Mathf.Min(pDuration, Mathf.Abs(m_BoostStartBaseVelocity - m_CurrentVelocity) / lAcceleration);
        float lRampEndVelocity = Mathf.MoveTowards(m_CurrentVelocity, m_BoostStartBaseVelocity, lAcceleration * lRampTime);
        pLength = (m_CurrentVelocity + lRampEndVelocity) * 0.5f * lRampTime + (pDuration - lRampTime) * m_BoostStartBaseVelocity;
    }

    /// <summary>
    /// Sky coins start once the climb (the buffer time) is over and last for the rest of the boost.
    /// </summary>
    public void CalculateSkyCoinDistances(float pDuration, float pBufferTime, out float pStartDistance, out float pLength)
    {
        // With a 1 s buffer the start lies 35 raw units ahead of the current distance, and a 5 s
        // duration gives 4 * 35 = 140. A buffer longer than the duration gives zero length.
        pStartDistance = m_DistanceUnscaled + pBufferTime * m_RocketBoostSpeed;
        pLength = Mathf.Max(0.0f, pDuration - pBufferTime) * m_RocketBoostSpeed;
    }
    #endregion

    #region Pickup receivers
    public void PickupCallback_Trollcopter(bool pActive)
    {
        // Trollcopter uses the small copter and the boost start uses the large one.
        TrolleyCopter(pActive, false);
    }

    public void PickupCallback_BoostStart(bool pActive)
    {
        TrolleyCopter(pActive, true);
    }

    private void TrolleyCopter(bool pActive, bool pLarge)
    {
        TrolleyGame lTrolley = SingletonMonoBehaviour<TrolleyManager>.Instance.TrolleyHandler;
        if (lTrolley != null)
        {
            lTrolley.TrollCopterState(pActive, pLarge);
        }
        if (!pActive && !m_OnGround)
        {
            // When flight ends in the air, the runner falls from rest at whatever height it had
            // reached.
            m_VerticalVelocity = 0.0f;
        }
    }

    public void PickupCallback_ScoreMultiplier(bool pActive)
    {
        UISingletonScreen<HUDEndlessPage>.Instance.ScoreBoostUI(pActive);
        UISingletonScreen<HUDEndlessPage>.Instance.UpdateScoreMultiplier();
    }

    public void PickupCallback_CoinMultiplier(bool pActive)
    {
        UISingletonScreen<HUDEndlessPage>.Instance.ActivateCoinMultiplier(pActive);
        // Ending the coin multiplier also switches off the coin glow.
        if (!pActive)
        {
            SingletonMonoBehaviour<PickupManager>.Instance.CoinGlow = false;
        }
    }

    public void PickupCollect_LetterPickup(PickupBase pPickup)
    {
        SingletonMonoBehaviour<LetterPickupManager>.Instance.LetterCollected();
    }
    #endregion
}

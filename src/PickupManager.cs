/*
 * Runs timed power-ups and the collection of in-world pickup objects for a run. Scene objects
 * enter two registries through CollectionRegisterPickup. Each frame Update calls UpdatePickups,
 * which first ticks the PickupHandler timers and then scans the registries. That scan collects
 * objects inside a box around the character, pulls others in by magnet or double jump, and spins
 * and scales coin glows. A collection goes through OnPickup, which looks up the Pickup definition
 * by tag, applies coins or effects, and creates or extends a handler. A bit mask of active types
 * and per-type delegates tell other code when a pickup starts or stops.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

#pragma warning disable 618

public class PickupManager : SingletonMonoBehaviour<PickupManager>
{
	/// <summary>
	/// Tag strings for pickups; OnPickup and the lookup methods match tags against each Pickup's
	/// m_Name, so these must equal those names exactly.
	/// </summary>
	public const string kPickup_DoubleJump = "Pickup_DoubleJump";
    public const string kPickup_CoinSmall = "Pickup_CoinSmall";
    public const string kPickup_CoinMedium = "Pickup_CoinMedium";
    public const string kPickup_CoinLarge = "Pickup_CoinLarge";
    public const string kPickup_Token = "Pickup_Token";
    public const string kPickup_HuntToken = "Pickup_HuntToken";
    public const string kPickup_Magnet = "Pickup_Magnet";
    public const string kPickup_Trollcopter = "Pickup_Trollcopter";
    public const string kPickup_ScoreMultiplier = "Pickup_ScoreMultiplier";
    public const string kPickup_CoinMultiplier = "Pickup_CoinMultiplier";
    public const string kPickup_Invincibility = "Pickup_Invincibility";
    public const string kPickup_CoinJump = "Pickup_CoinJump";
    public const string kPickup_MysteryBox = "Pickup_MysteryBox";
    public const string kPickup_LetterPickup = "Pickup_LetterPickup";
    public const string kPickup_BoostStart = "Pickup_BoostStart";

    [HeaderAttribute("~ Pickup Setup ~")]
    [SerializeField] private Material m_CoinMaterial;
    /// <summary>
    /// Pickup definitions. Start builds m_PickupsEffects and m_PickupsLoopingEffects at the same
    /// indices, so reordering or resizing this array at runtime breaks that pairing.
    /// </summary>
    [SerializeField] public Pickup[] m_Pickups = null;
    public Transform m_PickupCollection = null;
    public Transform m_MagnetTransform = null;
    public Transform m_DoubleJumpTransform = null;

    [HeaderAttribute("~ Pickup Coin Jump ~")]
    public CoinJumpUpgrade[] m_CoinJumpUpgrades = null;

    [HeaderAttribute("~ Coin Bag ~")]
    public int[] CoinBagUpgrades;

	private ObscuredInt m_CoinCombo = 0;
    
    public AnimationCurve m_FlashCurve = null;

    public AudioPoolClip m_PickupEndAudio = null;

    private float m_LastPickupTime;
    private float m_Pitch = 1;

    [SerializeField]
    private Vector3 m_PickupEffectOffset = Vector3.zero;

    /// <summary>
    /// Live timed pickups, at most one per ePickups value, because AddPickup reuses an existing
    /// handler of the same type.
    /// </summary>
    [SerializeField] private List<PickupHandler> m_PickupList = new List<PickupHandler>();

    /// <summary>
    /// Bit mask of active pickup types, where bit n is ePickups value n. AddPickup and OnPickup set
    /// bits, ClearPickup toggles them and ClearPickups zeroes the whole mask. A bit stays set while
    /// its handler is in cooldown, so IsPickupEnabled still reports true then.
    /// </summary>
    private ObscuredInt m_PickupBits = 0;
    /// <summary>
    /// Upgrade level per ePickups value, 24 entries, filled by PreparePickups.
    /// </summary>
    private ObscuredInt[] m_Upgrades = null;

    private Transform m_CameraTransform = null;

    /// <summary>
    /// Sum of pickup weights per coin jump upgrade level, built lazily by GetCoinJumpTotalWeight.
    /// </summary>
    private int[] m_CoinJumpUpgradeCachedTotalWeight = null;

    private bool m_IsCoinMultiplierActive = false;

    private ParticleSystem[] m_PickupsEffects = null;
    private ParticleSystem[] m_PickupsLoopingEffects = null;

    // used for magnetic strength (changes depending on miderel's speed)
    private float m_MagnetStrength = 0f;

    #region PlaceholderPickups
    [Header("~ Placeholder Pickups ~")]
    [SerializeField] private float m_PlaceholderPickupSelectionRange = 120f;

    #endregion // PlaceholderPickups

    #region CoinGlow

    [SerializeField]
    [Header("~ Coin Glow Control ~")]
    private float m_MinCoinGlowScale = 0.5f;
    [SerializeField]
    private float m_MaxCoinGlowScale = 1.1f;
    [SerializeField]
    private float m_MinCoinGlowDist = 5f;
    [SerializeField]
    private float m_MaxCoinGlowDistance = 60f;
    #endregion // CoinGlow

    /// <summary>
    /// Coins currently alive in the scene, kept so a coin multiplier change can swap every coin's
    /// model at once.
    /// </summary>
    private List<CoinPickup> m_ActiveCoins = new List<CoinPickup>();

    /// <summary>
    /// Registry of non-static pickups (InternalStatic false), scanned every frame by
    /// UpdateCollection.
    /// </summary>
    private List<PickupBase> m_ActiveCollection = new List<PickupBase>(1024);
    /// <summary>
    /// Registry of static pickups. Unlike the other registry, it honours the OnlyConsiderZ and
    /// NoCoinRotation behaviour flags.
    /// </summary>
    private List<PickupBase> m_ActiveCollectionStatic = new List<PickupBase>(1024);

    /// <summary>
    /// Registrations and releases requested while UpdatePickups is iterating. They are queued here
    /// so the registries are not modified mid-loop, and applied after the scan.
    /// </summary>
    private List<PickupBase> m_PendingRegister = new List<PickupBase>(1024);
    private List<PickupBase> m_PendingRelease = new List<PickupBase>(1024);

    /// <summary>
    /// Box around the character; any pickup whose position falls inside it is collected. Its
    /// extents are set once in Start, and its centre is moved every frame in UpdateCollection.
    /// </summary>
    private Bounds m_CollisionBounds = new Bounds();
    private Bounds m_MagnetBounds = new Bounds();
    private Bounds m_DoubleJumpBounds = new Bounds();

    /// <summary>
    /// Jump arc whose coins are currently raising the pickup pitch. Collecting a coin from a
    /// different arc restarts the pitch at 1.
    /// </summary>
    private JumpPathTrackView m_CoinArc = null;
    private float m_CoinArcPitchOffset = 0.01f;

    [Header("~ Pickup Global ~")]
    public float m_PickupYOffset = 0.75f;
    public Vector3 m_PickupCollectionSize = new Vector3(0.65f, 1.5f, 1.5f);

    [Header("~ Pickup Magnet ~")]
    public float m_MagnetStrengthMin = 50.0f;
    public float m_MagnetStrengthMax = 150.0f;
    public Vector3 m_MagnetSize = new Vector3(8, 5, 4);

    [Header("~ Pickup DoubleJump ~")]
    public float m_DoubleJumpStrength = 200f;
    public Vector3 m_DoubleJumpSize = new Vector3(0.8f, 5, 1.5f);
    public float m_MaxCoinArcAudioPitch = 0.2f;

    public event System.Action<CoinPickup> OnCoinRegistered;
    public event System.Action<CoinPickup> OnCoinDeregistered;

    /// <summary>
    /// Each of these flags goes through PickupActive, so a pickup whose handler is paused reads
    /// false here even though its bit in m_PickupBits is still set.
    /// </summary>
    public bool ScoreMultipler
    {
        get
        {
            return PickupActive( ePickups.ScoreMultiplier );
        }
    }

    public bool CoinMultipler
    {
        get
        {
            return PickupActive( ePickups.CoinMultiplier );
        }
    }

    public bool Invincibility
    {
        get
        {
            return PickupActive( ePickups.Invincibility );
        }
    }

    public bool Trollcopter
    {
        get
        {
            return PickupActive( ePickups.Trollcopter );
        }
    }

    public bool DoubleJump
    {
        get
        {
            return PickupActive( ePickups.DoubleJump );
        }
    }

    public bool CoinJump
    {
        get
        {
            return PickupActive( ePickups.CoinJump );
        }
    }

    public bool Magnet
    {
        get
        {
            return PickupActive( ePickups.Magnet );
        }
    }

    /// <summary>
    /// Changes the outline width on the coin material asset, which affects every renderer using
    /// that material. OnPickup turns it on when a coin multiplier starts, and Start turns it off.
    /// </summary>
    public bool CoinGlow
    {
        set
        {
            if( value )
			{
                m_CoinMaterial.SetFloat( "_Outline", 2.5f );
			}
			else
			{
                m_CoinMaterial.SetFloat( "_Outline", 0.8f );
			}
        }
    }

    public float PlaceholderPickupSelectionRange
    {
        get { return m_PlaceholderPickupSelectionRange; }
    }

    /// <summary>
    /// One delegate slot per ePickups value, indexed by the enum's integer value, so every value
    /// must be below 24.
    /// </summary>
    private PickupStateChanged[] m_OnPickupChanged = new PickupStateChanged[ 24 ];

    private PickupStateChanged m_OnAnyPickupChanged;
    public delegate void PickupStateChanged( ePickups pPickup, bool pNewState );
    /// <summary>
    /// Subscribes to start and stop changes for a single pickup type; the delegate receives true
    /// when the pickup begins and false when it ends.
    /// </summary>
    public void AddPickupEventDelegate( ePickups pPickup, PickupStateChanged pDelegate )
    {
        m_OnPickupChanged[ (int)pPickup ] += pDelegate;
    }

    public void RemovePickupEventDelegate( ePickups pPickup, PickupStateChanged pDelegate )
    {
        m_OnPickupChanged[ (int)pPickup ] -= pDelegate;
    }

    public void AddPickupEventDelegate( PickupStateChanged pDelegate )
    {
        m_OnAnyPickupChanged += pDelegate;
    }

    public void RemovePickupEventDelegate( PickupStateChanged pDelegate )
    {
        m_OnAnyPickupChanged -= pDelegate;
    }

    /// <summary>
    /// Calls the listeners for any pickup before those for this specific type, and skips either
    /// group when it has no subscribers.
    /// </summary>
    private void OnPickupChanged( ePickups pPickup, bool pBegan )
    {
        if( m_OnAnyPickupChanged != null )
        {
            m_OnAnyPickupChanged( pPickup, pBegan );
        }

        if( m_OnPickupChanged[ (int)pPickup ] != null )
        {
            m_OnPickupChanged[ (int)pPickup ]( pPickup, pBegan );
        }
    }

    public bool IsPickupEnabled( ePickups pPickup )
    {
        // Tests the raw bit only, so unlike PickupActive it ignores pausing. For example, type 5
        // checks mask bit 32.
        return ( m_PickupBits & ( 1 << (int)pPickup ) ) != 0;
    }

    public void Start()
    {
        // Clear out pickup state on start, they shouldn't be active when we're starting a run
        m_PickupBits = 0;

        // Initilise effect arrays
        m_PickupsEffects = new ParticleSystem[ m_Pickups.Length ];
        // Slots stay null for pickups without effects; later lookups return that null and callers
        // check it before playing.
        m_PickupsLoopingEffects = new ParticleSystem[ m_Pickups.Length ];

        // Every effect instance is parented under the character's PickupEffects child, so the
        // effects follow the character.
        Transform lParent = SingletonMonoBehaviour<MiderelController>.Instance.m_CharacterAnchor.FindChild("PickupEffects");

        // Create instances of visual effects for pickups
        GameObject lGO;
        for ( int i = 0; i < m_Pickups.Length; i++ )
        {
            if ( m_Pickups[ i ].m_EffectOnPickedUp != null)
            {
                lGO = Instantiate( m_Pickups[ i ].m_EffectOnPickedUp.gameObject ) as GameObject;
                Generic.ObjectAttach( lGO.transform, lParent );
                // Takes the particle system from the instance root, or from the first child that
                // has one, which allows prefabs whose root carries no particle system.
                m_PickupsEffects[ i ] = lGO.GetComponent< ParticleSystem >();
                if ( m_PickupsEffects[ i ] == null )
                {
                    m_PickupsEffects[ i ] = lGO.GetComponentInChildren< ParticleSystem >();
                }
                // Only the one-shot collect effect receives m_PickupEffectOffset; looping effects
                // keep their attached position.
                m_PickupsEffects[ i ].gameObject.transform.position += m_PickupEffectOffset;
            }

            if ( m_Pickups[ i ].m_EffectLooping != null)
            {
                lGO = Instantiate( m_Pickups[ i ].m_EffectLooping.gameObject ) as GameObject;
                Generic.ObjectAttach( lGO.transform, lParent );
                m_PickupsLoopingEffects[ i ] = lGO.GetComponent< ParticleSystem >();
                if ( m_PickupsLoopingEffects[ i ] == null )
                {
                    m_PickupsLoopingEffects[ i ] = lGO.GetComponentInChildren< ParticleSystem >();
                }
            }
        }

        CoinGlow = false;

        m_CameraTransform = SingletonMonoBehaviour<CameraController>.Instance.mainCameraTransform;

        m_CollisionBounds.extents = m_PickupCollectionSize;
        m_MagnetBounds.extents = m_MagnetSize;
        m_DoubleJumpBounds.extents = m_DoubleJumpSize;

        // Keeps coin models in step with the coin multiplier through
        // OnCoinMultiplierPickupChanged. RegisterCoin reads the flag that this handler stores.
        AddPickupEventDelegate( ePickups.CoinMultiplier, OnCoinMultiplierPickupChanged );
    }

    private void Update()
    {
        // Pickups tick during a running game and during the intro state, so timers and collection
        // also work in the intro.
        if ( SingletonMonoBehaviour<MiderelController>.Instance.GameRunning || SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Intro)
        {
            UpdatePickups();
        }
    }

    /// <summary>
    /// Returns the total weight of every pickup entry at the given upgrade level, counting zero and
    /// negative weights. In play mode the sums are cached after the first call. In the editor they
    /// are rebuilt on every call, so edits to the data show up at once. pUpgradeLevel must be a
    /// valid index into m_CoinJumpUpgrades.
    /// </summary>
    public int GetCoinJumpTotalWeight( int pUpgradeLevel )
    {
        // On "Application.isPlaying" we generally want to force realtime enumeration.
        // This path is partially triggered onValidate on ScriptableObjects which are modifed
        // at design time - we can't prevent hot reloads of a SO so we can't rely on onValidate.
        if(m_CoinJumpUpgradeCachedTotalWeight == null || !Application.isPlaying )
        {
            m_CoinJumpUpgradeCachedTotalWeight = new int[ m_CoinJumpUpgrades.Length ];
            for( int i = 0; i < m_CoinJumpUpgrades.Length; ++i )
            {
                int lWeight = 0;
                for( int i2 = 0; i2 < m_CoinJumpUpgrades[ i ].m_Pickups.Length; ++i2 )
                {
                    lWeight += m_CoinJumpUpgrades[ i ].m_Pickups[ i2 ].m_PickupWeight;
                }

                m_CoinJumpUpgradeCachedTotalWeight[ i ] = lWeight;
            }
        }

        return m_CoinJumpUpgradeCachedTotalWeight[ pUpgradeLevel ];
    }

    /// <summary>
    /// Picks a pickup along a coin jump by weight, treating the normalised jump position as a point
    /// on the cumulative weight line. For example, weights 2, 0 and 3 give a total of 5, and a
    /// position of 0.5 gives a threshold of 2.5. The first entry reaches 2, the zero entry is
    /// skipped, and the third reaches 5, so the third path is returned. A position of 0 returns the
    /// first entry with positive weight. Null is returned when no cumulative weight reaches the
    /// threshold.
    /// </summary>
    public string GetCoinJumpPickup( int pUpgradeLevel, float pNormalisedJumpPos )
    {
        int lTotalWeight = GetCoinJumpTotalWeight( pUpgradeLevel );

        int lCummulativeWeight = 0;
        CoinJumpPickup[] lCoinJumpUpgrade = m_CoinJumpUpgrades[ pUpgradeLevel ].m_Pickups;
        foreach( var lPickup in lCoinJumpUpgrade )
        {
            if( lPickup.m_PickupWeight <= 0 )
            {
                continue;
            }

            lCummulativeWeight += lPickup.m_PickupWeight;
            if( lCummulativeWeight >= lTotalWeight * pNormalisedJumpPos )
            {
                return lPickup.m_PickupPath;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Returns the one-shot effect instance for the first definition whose name equals the tag. It
    /// returns null when no definition matches or when that definition has no effect.
    /// </summary>
    public ParticleSystem GetPickupEffect( string lTag )
    {
        for ( int i = 0; i < m_Pickups.Length; i++ )
        {
            if ( m_Pickups[ i ].m_Name == lTag )
            {
                return m_PickupsEffects[ i ];
            }
        }
        return null;
    }

    public ParticleSystem GetPickupLoopingEffect( string lTag )
    {
        for ( int i = 0; i < m_Pickups.Length; i++ )
        {
            if ( m_Pickups[ i ].m_Name == lTag )
            {
                return m_PickupsLoopingEffects[ i ];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first definition whose m_Name equals the tag, or null if none does.
    /// </summary>
    public Pickup GetPickupFromTag( string lTag )
    {
        for ( int i = 0; i < m_Pickups.Length; i++ )
        {
            if ( m_Pickups[ i ].m_Name == lTag )
            {
                return m_Pickups[ i ];
            }
        }
        return null;
    }

    /// <summary>
    /// Handles one collection, either of a scene object or of a pickup granted in code (lPickupBase
    /// null). If the tag matches no definition, only the object's own OnPickup and its deactivation
    /// run, and the result is null. An inactive type applies its one-shot result, plays audio and
    /// effects, and then either starts a timed handler or sends a collect message. An already
    /// active type only sends a collect message or extends or resets its timer. The handler is
    /// returned when a timer was started or refreshed.
    /// </summary>
    public PickupHandler OnPickup( PickupBase lPickupBase, string lTag, bool lEffect )
    {
        Pickup lPickup = null;
        ParticleSystem lEffectOnPickedUp = null;
        ParticleSystem lEffectLooping = null;
        AudioSource lSoundEffect = null;
        PickupHandler lHandler = null;

        // Look for the pickup in our array so we don't have to find it twice (GetPickupFromTag and GetPickupEffect loop over the array).  At least cache it so we can look up the effect directly.
        for(int i = 0; i < m_Pickups.Length; ++i)
        {
            if ( m_Pickups[ i ].m_Name == lTag )
            {
                lPickup = m_Pickups[ i ];
                lEffectOnPickedUp = m_PickupsEffects[ i ];
                lEffectLooping = m_PickupsLoopingEffects[ i ];
                break;
            }
        }

        if ( lPickup != null )
        {
            if ( lPickup.m_Type == ePickups.CoinMultiplier ||
                    lPickup.m_Type == ePickups.DoubleJump ||
                    lPickup.m_Type == ePickups.Invincibility ||
                    lPickup.m_Type == ePickups.Magnet ||
                    lPickup.m_Type == ePickups.ScoreMultiplier ||
                    lPickup.m_Type == ePickups.Trollcopter)
            {
                // Only these six timed power-up types count toward the collect-pickups mission;
                // coins, rings and bags have their own objectives below.
                MissionManager.Instance.IncrementMissionScore(
                        Mission.EObjectiveType.k_collectPickups, 1);
            }

            if ( lPickup.m_Type == ePickups.CointRing )
            {
                MissionManager.Instance.IncrementMissionScore(
                        Mission.EObjectiveType.k_flyThroughRings, 1);
            }

            if ( lPickup.m_Type == ePickups.CoinBag )
            {
                MissionManager.Instance.IncrementMissionScore(
                        Mission.EObjectiveType.k_collectStarBags, 1);
            }

            if(lPickup.m_Type == ePickups.Coin ||
                    lPickup.m_Type == ePickups.CoinBag ||
                    lPickup.m_Type == ePickups.CointRing)
            {
                MissionManager.Instance.FailNoGoldRun();
            }

            MissionManager.Instance.UsedPickup(lPickup.m_Type);

            // Uses the raw bit, so a pickup that is paused or in cooldown counts as active here
            // and takes the refresh branch below.
            bool lActive = IsPickupEnabled( lPickup.m_Type );
            if ( !lActive )
            {
                switch ( lPickup.m_Type )
                {
                    case ePickups.Coin:
                    case ePickups.CoinBag:
						int lCoinValue = lPickup.m_Value;
						if( lPickup.m_Type == ePickups.CoinBag )
						{
							// Coin bag value comes from CoinBagUpgrades at the player's CoinBag
							// upgrade level, not from m_Value. m_Upgrades is read directly here,
							// so PreparePickups must have run before a bag is collected.
							lCoinValue = CoinBagUpgrades[ (int)m_Upgrades[ (int)lPickup.m_Type ] ];
						}
                        
                        UISingletonScreen<HUDEndlessPage>.Instance.AddCoins( lCoinValue );
                        break;
                    case ePickups.CoinMultiplier:
                        CoinGlow = true;
                        break;
                    default:
                        // default behaviour is nothing to do
                        break;
                }

                if(lEffect && lPickup.m_AudioOnPickedUp != null)
                {
                    bool lPlayPickup = true;
                    if(lPickupBase != null)
                    {
                        // Objects flagged NoAudio collect silently; pickups granted without a
                        // scene object always play their sound.
                        lPlayPickup &= ( lPickupBase.m_BehaviourFlags & PickupBase.eBehaviour.NoAudio ) == 0;
                    }

                    if(lPlayPickup)
                    {
                        // Rising pitch along a coin arc, which needs the pickup object's parent to
                        // carry a JumpPathTrackView. The step spreads m_MaxCoinArcAudioPitch over
                        // the arc's pickups. For example, a maximum of 0.2 over 10 coins gives
                        // steps of 0.02: the first coin plays at 1.02 and the tenth at 1.2. The
                        // clamp holds the pitch at 1.2 if more coins follow.
                        if(lPickup.m_PitchChange)
                        {
                            // non-pooled next-pitch logic
                            var lPickupArcRoot = lPickupBase.m_Transform.parent.GetComponent<JumpPathTrackView>();
                            if(m_CoinArc != lPickupArcRoot)
                            {
                                m_CoinArc = lPickupArcRoot;
                                m_Pitch = 1;
                                m_CoinArcPitchOffset = m_MaxCoinArcAudioPitch / m_CoinArc.pickupCount;
                            }

                            m_Pitch += m_CoinArcPitchOffset;
                            m_Pitch = Mathf.Clamp( m_Pitch, 1.0f, 1 + m_MaxCoinArcAudioPitch );

                            lSoundEffect = lPickup.m_AudioOnPickedUp.PlayClip();
                            // The pitch is set after PlayClip starts, so it applies to the source
                            // through the pool clip's Pitch property.
                            lPickup.m_AudioOnPickedUp.Pitch = m_Pitch;
                            m_LastPickupTime = Time.realtimeSinceStartup;
                        }
                        else
                        {
                            // old resetting logic
                            m_CoinArc = null;
                            lSoundEffect = lPickup.m_AudioOnPickedUp.PlayClip();
                        }
                    }
                }

                if(lEffect && lEffectOnPickedUp != null)
                {
                    // A collect effect that is already playing is stopped and replayed, so quick
                    // successive pickups restart it instead of letting the old burst finish.
                    if(!lEffectOnPickedUp.isPlaying)
                    {
                        lEffectOnPickedUp.gameObject.SetActive(true);
                        lEffectOnPickedUp.Play();
                    }
                    else
                    {
                        lEffectOnPickedUp.Stop();
                        lEffectOnPickedUp.Play();
                    }
                }

                // Starts a timer only for timed pickups. A scene object additionally needs
                // m_Collect false, while a pickup granted in code ignores m_Collect.
                if((lPickupBase != null && !lPickup.m_Collect && lPickup.m_Duration > 0.0f) ||
                    (lPickupBase == null && lPickup.m_Duration > 0.0f))
                {
                    // Sets the bit before AddPickup; AddPickup sets it again only when it creates
                    // a new handler.
                    m_PickupBits |= ( 1 << (int)lPickup.m_Type );
                    float lDuration = GetUpgradedDuration(lPickup);
                    lHandler = AddPickup( lPickup.m_Type, lPickupBase, lTag, lDuration, false, lPickup.m_CoolDown );
                    // The loop clip is handed to the handler together with the source playing the
                    // pickup sound. PickupHandler.Update later reuses that same source to loop the
                    // clip once the one-shot finishes.
                    if ( lPickup.m_AudioLoop != null && lSoundEffect != null)
                    {
                        lHandler.m_LoopigSound = lPickup.m_AudioLoop;
                        lHandler.m_SoundEffect = lSoundEffect;
                    }
                    if ( lEffectLooping != null )
                    {
                        lHandler.m_EffectLooping = lEffectLooping;
                        lHandler.m_EffectLooping.Play();
                    }
                }
                else if( lPickupBase != null && lPickup.m_Collect )
                {
                    // Collect-type pickups are passed to the character as a "PickupCollect_<type>"
                    // message instead of a timer; receivers are optional.
                    SingletonMonoBehaviour<MiderelController>.Instance.BroadcastMessage("PickupCollect_" + lPickup.m_Type.ToString(), lPickupBase, SendMessageOptions.DontRequireReceiver);
                }

                OnPickupChanged( lPickup.m_Type, true );
            }
            else
            {
                if( lPickup.m_Collect )
                {
                    SingletonMonoBehaviour<MiderelController>.Instance.BroadcastMessage("PickupCollect_" + lPickup.m_Type.ToString(), lPickupBase, SendMessageOptions.DontRequireReceiver);
                }
                else if ( lPickup.m_Duration > 0.0f )
                {
                    float lDuration = GetUpgradedDuration(lPickup);
                    // A pickup that is already active extends its timer when m_AddTime is set and
                    // otherwise restarts it at the full upgraded duration.
                    lHandler = AddPickup( lPickup.m_Type, lPickupBase, lTag, lDuration, lPickup.m_AddTime, lPickup.m_CoolDown );
                }

                OnPickupChanged( lPickup.m_Type, true );
            }
        }

        if( lPickupBase != null )
        {
            lPickupBase.OnPickup();
        }

        // The object is disabled after collection unless it is flagged DontDisableOnCollect. The
        // object's own OnPickup runs before this, while it is still active.
        if( lPickupBase != null && ( lPickupBase.m_BehaviourFlags & PickupBase.eBehaviour.DontDisableOnCollect ) == 0 )
        {
            lPickupBase.gameObject.SetActive( false );
        }

        return lHandler;
    }

    /// <summary>
    /// Ticks handlers newest-index-first, then scans the registries, then applies any deferred
    /// releases and registrations. Releases run before registrations, so an object released and
    /// re-registered in the same frame ends up registered. m_IsUpdatingPickups covers both the
    /// handler ticks and the scan, so callbacks that re-register objects during either one are
    /// queued.
    /// </summary>
    public void UpdatePickups()
    {
        m_IsUpdatingPickups = true;
        if( m_PickupList.Count > 0 )
        {
            // The loop runs backwards because ClearPickup removes the current handler from
            // m_PickupList.
            for ( int i = m_PickupList.Count - 1; i >= 0; i-- ) 
            {
                if ( !m_PickupList[ i ].Update() )
                {
                    ClearPickup( m_PickupList[ i ] );
                    UISingletonScreen<HUDEndlessPage>.Instance.UpdatePickups();
                }
            }
        }

        UpdateCollection();
        m_IsUpdatingPickups = false;

        for( int i = 0; i < m_PendingRelease.Count; ++i )
        {
            CollectionReleasePickup( m_PendingRelease[ i ] );
        }

        for( int i = 0; i < m_PendingRegister.Count; ++i )
        {
            CollectionRegisterPickup( m_PendingRegister[ i ] );
        }

        m_PendingRelease.Clear();
        m_PendingRegister.Clear();
    }

    // ClearPickups
    // 
    // Clears All Active Pickups
    // Used when starting or ending a run to ensure pickup state is correctly set
    // 
    public void ClearPickups()
    {
        if ( m_PickupList.Count > 0 )
        {
            for ( int i = m_PickupList.Count - 1; i >= 0; i-- ) 
            {
                // Cooldown is zeroed first, and Destroy(true) keeps m_Callback, so ClearPickup
                // then sends the callback with false and removes the handler.
                m_PickupList[ i ].StopCooldown();
                m_PickupList[ i ].Destroy( true );
                ClearPickup( m_PickupList[ i ] );
            }
        }

        // Resets every bit, including those of types that were set in OnPickup without a handler.
        m_PickupBits = 0;
    }

    /// <summary>
    /// Toggles the type's bit; for a bit set by AddPickup or OnPickup, this clears it. The
    /// callback, if still held, tells the character the pickup ended. TimeEnd nulls it after a
    /// cooldown start, and Destroy(false) also nulls it, so no second message is sent.
    /// </summary>
    private void ClearPickup( PickupHandler lHandler )
    {
        m_PickupBits ^= ( 1 << (int)lHandler.Pickup );

        if ( !string.IsNullOrEmpty( lHandler.m_Callback ) )
        {
            SingletonMonoBehaviour<MiderelController>.Instance.BroadcastMessage( lHandler.m_Callback, false, SendMessageOptions.DontRequireReceiver );
        }

        m_PickupList.Remove( lHandler );

        OnPickupChanged( lHandler.Pickup, false );
    }

    #region PickupCollection

    /// <summary>
    /// Static, so the cap of 20 logged errors is shared across all instances. The counter keeps
    /// decreasing after the cap, so later errors are still counted and reported as failures, just
    /// not logged.
    /// </summary>
    private static int m_ErrorLogCountLimit = 20;

    /// <summary>
    /// Returns true when the object or its transform is missing; lCaller only labels the log line.
    /// </summary>
    private bool CheckForError(int lCaller, PickupBase lPickupBase)
    {
        if(lPickupBase == null)
        {
            if(m_ErrorLogCountLimit > 0)
            {
                MoonBug.LogError("Null pickup base. caller:" + lCaller, false);
            }
            --m_ErrorLogCountLimit;
            return true;
        }

        if(lPickupBase.m_Transform == null)
        {
            if(m_ErrorLogCountLimit > 0)
            {
                MoonBug.LogError(string.Format("Null  lPickupBase.m_Transform: {0} Caller:{1}", lPickupBase.name, lCaller), false);
            }
            --m_ErrorLogCountLimit;
            return true;
        }

        return false;
    }

    private void UpdateCollection()
    {
        // Squared distances let glow fading compare against SqrMagnitude without a square root.
        float lMinGlow = m_MinCoinGlowDist * m_MinCoinGlowDist;
        float lMaxGlow = m_MaxCoinGlowDistance * m_MaxCoinGlowDistance;

        float lRotY = 0;
        float lGlowDist = 0;
        float lGlowVal = 0;

        float lGlowScale = 0;

        int lIterator = 0;

        CoinPickup lCoinPickup = null;
        PickupBase lPickupBase = null;

        Vector3 lCollectionPos;
        Vector3 lCameraPos;

        Vector3 lOne = Vector3.one;
        bool lDoubleJump = false;

        lDoubleJump = DoubleJump;
        // The collection box takes its height and depth from m_PickupCollection but its x from the
        // character's stand collision point.
        lCollectionPos = m_PickupCollection.position;

        // Temporary fix for collection not working if we're on a decoration lane.  We really need to work out a more sensible solution for
        // collecting items
        lCollectionPos.x = SingletonMonoBehaviour<MiderelController>.Instance.StandCollisionPoint.position.x;

        m_CollisionBounds.center = lCollectionPos;

        m_MagnetBounds.center = m_MagnetTransform.position;
        m_DoubleJumpBounds.center = m_DoubleJumpTransform.position;

        lCameraPos = m_CameraTransform.position;

        // Magnet pull scales with the character's normalised speed; with the defaults, a speed of
        // 0.5 gives 50 + 0.5 × 100 = 100.
        m_MagnetStrength = Mathf.Lerp(m_MagnetStrengthMin, m_MagnetStrengthMax, SingletonMonoBehaviour<MiderelController>.Instance.NormalisedSpeed);

        if(m_ActiveCollectionStatic.Count > 0)
        {
            lIterator = m_ActiveCollectionStatic.Count - 1;
            for(int i = lIterator; i >= 0; --i)
            {
                // Uses Unity's object truthiness, so entries whose GameObject was destroyed
                // without being released are dropped here.
                if(!m_ActiveCollectionStatic[ i ])
                {
                    m_ActiveCollectionStatic.RemoveAt( i );
                    continue;
                }

                lPickupBase = m_ActiveCollectionStatic[ i ];

                if((lPickupBase.m_BehaviourFlags & PickupBase.eBehaviour.OnlyConsiderZ) != 0)
                {
                    m_CollisionBounds.extents = Vector3.Scale(m_CollisionBounds.extents, new Vector3(100, 100, 1));
                }

                if((lPickupBase.m_BehaviourFlags & PickupBase.eBehaviour.IgnoredByPickup) == 0 &&
                    m_CollisionBounds.Contains( lPickupBase.m_Transform.position ) )
                {
                    OnPickup( lPickupBase, lPickupBase.tag, true );
                }
                else
                {
                    DoMagnet( lPickupBase, lDoubleJump );

                    lCoinPickup = lPickupBase.m_CoinPickup;
                    if(lCoinPickup != null && (lCoinPickup.m_BehaviourFlags & PickupBase.eBehaviour.NoCoinRotation) == 0)
                    {
                        // Update coin rotation
                        lRotY = CoinPickup.rotationSpeed * Time.time + lCoinPickup.distance * CoinPickup.offsetFactor + lCoinPickup.localRotOffset;
                        // The angle adds time-based spin to an offset from each coin's distance
                        // and its own offset, so neighbouring coins spin out of phase.
                        lCoinPickup.coinTransform.rotation = Quaternion.Euler( 0, lRotY, 0 );

                        if ( lCoinPickup.glowTrans != null && lCoinPickup.glowRenderer != null)
                        {
                            lCoinPickup.glowTrans.rotation = Quaternion.LookRotation( lCoinPickup.glowTrans.position - lCameraPos );

                            lGlowDist = Vector3.SqrMagnitude(lCoinPickup.glowTrans.position - lCameraPos);
                            // Maps camera distance to 0..1 between the minimum and maximum glow
                            // distances. For example, a distance of 30 gives (900 − 25) / (3600 −
                            // 25) ≈ 0.245, and a scale of about 0.5 + 0.6 × 0.755 ≈ 0.95. At a
                            // distance of 60 or more the value is 1 and the glow renderer is
                            // hidden.
                            lGlowVal = Mathf.Clamp01( ( lGlowDist - lMinGlow ) / ( lMaxGlow - lMinGlow ) );
                            lCoinPickup.glowRenderer.enabled = lGlowVal < 1.0f;
                            lGlowScale = Mathf.Lerp( m_MinCoinGlowScale, m_MaxCoinGlowScale, 1.0f-lGlowVal );
                            lCoinPickup.glowTrans.localScale = lOne * lGlowScale;
                        }
                    }
                }

                if((lPickupBase.m_BehaviourFlags & PickupBase.eBehaviour.OnlyConsiderZ) != 0)
                {
                    m_CollisionBounds.extents = m_PickupCollectionSize;
                }
            }
        }

        if ( m_ActiveCollection.Count > 0 )
        {
            lIterator = m_ActiveCollection.Count - 1;
            for ( int i = lIterator; i >= 0; --i ) 
            {
                if(!m_ActiveCollection[ i ])
                {
                    m_ActiveCollection.RemoveAt( i );
                    continue;
                }

                lPickupBase = m_ActiveCollection[ i ];
                if((lPickupBase.m_BehaviourFlags & PickupBase.eBehaviour.IgnoredByPickup) == 0 &&
                    m_CollisionBounds.Contains( lPickupBase.m_Transform.position ) )
                {
                    OnPickup( lPickupBase, lPickupBase.tag, true );
                    // A collected object skips magnet and rotation updates for this frame.
                    continue;
                }

                DoMagnet( lPickupBase, lDoubleJump );
                lCoinPickup = lPickupBase.m_CoinPickup;

                if(lCoinPickup != null)
                {
                    // Update coin rotation
                    lRotY = CoinPickup.rotationSpeed * Time.time + lCoinPickup.distance * CoinPickup.offsetFactor + lCoinPickup.localRotOffset;
                    lCoinPickup.coinTransform.rotation = Quaternion.Euler( 0, lRotY, 0 );

                    if ( lCoinPickup.glowTrans != null && lCoinPickup.glowRenderer != null)
                    {
                        lCoinPickup.glowTrans.rotation = Quaternion.LookRotation( lCoinPickup.glowTrans.position - lCameraPos );

                        lGlowDist = Vector3.SqrMagnitude(lCoinPickup.glowTrans.position - lCameraPos);
                        lGlowVal = Mathf.Clamp01( ( lGlowDist - lMinGlow ) / ( lMaxGlow - lMinGlow ) );
                        lCoinPickup.glowRenderer.enabled = lGlowVal < 1.0f;
                        lGlowScale = Mathf.Lerp( m_MinCoinGlowScale, m_MaxCoinGlowScale, 1.0f-lGlowVal );
                        lCoinPickup.glowTrans.localScale = lOne * lGlowScale;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Latches attraction flags on objects that enter the magnet or double jump boxes and pulls
    /// flagged objects toward the collection box centre. Once set, a flag stays set even after the
    /// power-up ends. The magnet affects coins only, and double jump pull overrides magnet pull.
    /// </summary>
    private void DoMagnet(PickupBase lPickupBase, bool lDoubleJump)
    {
        if((lPickupBase.m_BehaviourFlags & PickupBase.eBehaviour.IgnoredByMagnet) == PickupBase.eBehaviour.IgnoredByMagnet)
        {
            return;
        }

        if(Magnet && lPickupBase.m_CoinPickup != null && !lPickupBase.m_AttractMagnet && m_MagnetBounds.Contains( lPickupBase.m_Transform.position ))
        {
            lPickupBase.m_AttractMagnet = true;
        }

        if(lDoubleJump && !lPickupBase.m_AttractDoubleJump && m_DoubleJumpBounds.Contains( lPickupBase.m_Transform.position ))
        {
            lPickupBase.m_AttractDoubleJump = true;
        }

        if(lPickupBase.m_AttractDoubleJump)
        {
            lPickupBase.Attract( m_CollisionBounds.center, m_DoubleJumpStrength );
        }
        else if(lPickupBase.m_AttractMagnet)
        {
            lPickupBase.Attract( m_CollisionBounds.center, m_MagnetStrength );
        }
    }

    /// <summary>
    /// Pauses or resumes every active handler, including its sounds and looping effects.
    /// </summary>
    public void PausePickups( bool lPause )
    {
        if ( m_PickupList.Count > 0 )
        {
            for ( int i = 0; i < m_PickupList.Count; i++ ) 
            {
                m_PickupList[ i ].Pause( lPause );
            }
        }
    }
    #endregion //PickupCollection

    public Pickup FindPickupFromTag( string lTag )
    {
        for ( int i = 0; i < m_Pickups.Length; i++ )
        {
            if ( m_Pickups[ i ].m_Name == lTag )
            {
                return m_Pickups[ i ];
            }
        }

        return null;
    }

    public Pickup FindPickup( ePickups lPickup )
    {
        for ( int i = 0; i < m_Pickups.Length; i++ )
        {
            if ( m_Pickups[ i ].m_Type == lPickup )
            {
                return m_Pickups[ i ];
            }
        }

        return null;
    }

    /// <summary>
    /// Fills the upgrade table on first use. The value comes from an ObscuredInt and is converted
    /// to int on return.
    /// </summary>
    public int GetPickupUpgrade( ePickups lPickup )
    {
        if ( m_Upgrades == null || m_Upgrades.Length == 0 )
        {
            PreparePickups();
        }

        return m_Upgrades[ (int)lPickup ];
    }

    /// <summary>
    /// Adds the base duration, upgrade level times per-level bonus, and the outfit power bonus. For
    /// example, a 10 second base at level 2 with 1.5 s per level and no outfit bonus gives 13
    /// seconds.
    /// </summary>
    public float GetUpgradedDuration( Pickup lPickup )
    {
        return lPickup.m_Duration + ( GetPickupUpgrade( lPickup.m_Type ) * lPickup.m_UpgradeDuration ) + SingletonMonoBehaviour<OutfitPowerManager>.Instance.PickupPowerSeconds( lPickup.m_Type );
    }

    [System.Obsolete("Find Pickup from tag and call GetUpgradedDuration(Pickup) instead. We can have multiple instances of ePickup with different upgrade durations so don't use this!")]
    public float GetUpgradedDuration( ePickups lPickup )
    {
        for ( int i = 0; i < m_Pickups.Length; i++ )
        {
            if ( m_Pickups[ i ].m_Type == lPickup )
            {
                return GetUpgradedDuration( m_Pickups[ i ] );
            }
        }

        return -1;
    }

	public Pickup GetPickup( ePickups lPickup )
	{
		for ( int i = 0; i < m_Pickups.Length; i++ )
		{
			if ( m_Pickups[ i ].m_Type == lPickup )
			{
				return m_Pickups[ i ];
			}
		}
		
		return null;
	}

    /// <summary>
    /// Finds the handler for this type. If there is none, it creates one and sets the type's bit.
    /// Otherwise it extends or resets the existing timer, leaving that handler's tag and parent
    /// object unchanged. In every case except ePickups.None, the character receives
    /// "PickupCallback_&lt;type&gt;" with true.
    /// </summary>
    private PickupHandler AddPickup( ePickups lPickupType, PickupBase lPickupBase, string lTag, float lTime, bool lAddTime, float lCooldown )
    {
        PickupHandler lHandler = null;

        if ( m_PickupList.Count > 0 )
        {
            for ( int i = 0; i < m_PickupList.Count; i++ ) 
            {
                if ( m_PickupList[ i ].Pickup == lPickupType )
                {
                    lHandler = m_PickupList[ i ];
                    break;
                }
            }
        }

        if ( lHandler == null )
        {
            m_PickupBits |= ( 1 << (int)lPickupType );
            lHandler = new PickupHandler( lPickupType, lPickupBase, lTag, lTime, lCooldown );
            m_PickupList.Add( lHandler );
        }
        else
        {
            if ( lAddTime )
            {
                lHandler.AddTime( lTime );
            }
            else
            {
                lHandler.Reset( lTime );
            }
        }

        if ( lPickupType != ePickups.None )
        {
            SingletonMonoBehaviour<MiderelController>.Instance.BroadcastMessage("PickupCallback_" + lPickupType.ToString(), true, SendMessageOptions.DontRequireReceiver);
        }

        return lHandler;
	}

    /// <summary>
    /// Ends the first handler found from the end of the list for this type through
    /// PickupHandler.End, so it expires through the normal TimeEnd path on a later Update.
    /// </summary>
    public void EndPickup( ePickups lPickupType )
    {
        if ( m_PickupList.Count > 0 )
        {
            for ( int i = m_PickupList.Count - 1; i >= 0; i-- ) 
            {
                if ( m_PickupList[ i ].Pickup == lPickupType )
                {
                    PickupHandler lHandler = m_PickupList[ i ];

                    if (lHandler != null)
                    {
                        lHandler.End();
                        return;
                    }
                }
            }
        }
    }

    public PickupHandler GetActivePickupHandler( ePickups lPickupType )
    {
        for ( int i = 0; i < m_PickupList.Count; i++ ) 
        {
            if ( m_PickupList[ i ].Pickup == lPickupType )
            {
                return m_PickupList[ i ];
            }
        }

        return null;
    }

    public void PausePickup( ePickups lPickupType, bool lPaused )
    {
        if ( m_PickupList.Count > 0 )
        {
            for ( int i = m_PickupList.Count - 1; i >= 0; i-- ) 
            {
                if ( m_PickupList[ i ].Pickup == lPickupType )
                {
                    m_PickupList[ i ].Pause( lPaused );
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Unlike PickupActive, this reads a handler's pause state directly and returns false when no
    /// handler of the type exists.
    /// </summary>
    internal bool PickupPaused( ePickups lPickupType)
    {
        if ( m_PickupList.Count > 0 )
        {
            for ( int i = m_PickupList.Count - 1; i >= 0; i-- ) 
            {
                if ( m_PickupList[ i ].Pickup == lPickupType )
                {
                    return m_PickupList[ i ].IsPaused();
                }
            }
        }

        return false;
    }
    
    public bool IsCoinPickup(string tag)
    {
        // Only the small, medium and large coin tags count.
        return tag == kPickup_CoinSmall || tag == kPickup_CoinMedium || tag == kPickup_CoinLarge;
    }

    public void PreparePickups()
    {
        // One upgrade level per ePickups value, read from user settings keyed "Upgrade_<enum
        // name>" only in play mode; in the editor every level is 0.
        m_Upgrades = new ObscuredInt[ 24 ];
        int lUpgradeLevel;

        for( ePickups i = ePickups.None; (int)i < 24; ++i)
        {
            lUpgradeLevel = 0;
            if( Application.isPlaying )
            {
                SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "Upgrade_{0}", i.ToString() ), out lUpgradeLevel );
            }

            m_Upgrades[ (int)i ] = lUpgradeLevel;
        }
    }

    /// <summary>
    /// Returns true only when the bit is set and the type's handler is not paused. This assumes any
    /// type with a set bit also has a handler in m_PickupList.
    /// </summary>
    private bool PickupActive( ePickups lType )
    {
        bool lHasType = ( m_PickupBits & (1 << (int)lType) ) != 0;
        if(lHasType)
        {
            // Pickup active bit is set, but pickup might be paused
            PickupHandler lHandler = GetActivePickupHandler( lType );
            // The bit can be set by OnPickup for a type without a handler, such as a collect-type
            // pickup, so this line needs GetActivePickupHandler to find one.
            return !lHandler.Paused;
        }

        return lHasType;
    }
    
    public IEnumerator<CoinPickup> GetActiveCoinEnumerator()
    {
        // Enumerates the live list, so registering or deregistering a coin while the enumerator is
        // in use makes the next MoveNext throw.
        return m_ActiveCoins.GetEnumerator() as IEnumerator<CoinPickup>;
    }

    public void OnCoinMultiplierPickupChanged( ePickups lPickup, bool lMultiplier )
    {
        m_IsCoinMultiplierActive = lMultiplier;
        for(int i = 0; i < m_ActiveCoins.Count; ++i)
        {
            m_ActiveCoins[ i ].SetCoinMultiplierModel( lMultiplier );
        }
    }

    /// <summary>
    /// New coins take the current multiplier model right away, so coins that appear while a
    /// multiplier is running match existing ones.
    /// </summary>
    public void RegisterCoin( CoinPickup lCoin )
    {
        m_ActiveCoins.Add( lCoin );
        if(OnCoinRegistered != null)
        {
            OnCoinRegistered( lCoin );
        }

        lCoin.SetCoinMultiplierModel( m_IsCoinMultiplierActive );
    }

    public void DeregisterCoin( CoinPickup lCoin )
    {
        m_ActiveCoins.Remove( lCoin );
        if(OnCoinDeregistered != null)
        {
            OnCoinDeregistered( lCoin );
        }
    }

    private bool m_IsUpdatingPickups = false;
    /// <summary>
    /// Newest registrations go to the front; the backwards scans in UpdateCollection therefore
    /// visit them last.
    /// </summary>
    public void CollectionRegisterPickup(PickupBase lPickupBase)
    {
        if(m_IsUpdatingPickups)
        {
            m_PendingRegister.Add( lPickupBase );
            return;
        }

        if(!lPickupBase.InternalStatic)
        {
            
            m_ActiveCollection.Insert(0, lPickupBase);
        }
        else
        {
            m_ActiveCollectionStatic.Insert(0, lPickupBase);
        }
    }

    public void CollectionReleasePickup(PickupBase lPickupBase)
    {
        if(m_IsUpdatingPickups)
        {
            m_PendingRelease.Add( lPickupBase );
            return;
        }

        if(!lPickupBase.InternalStatic)
        {
            m_ActiveCollection.Remove(lPickupBase);
        }
        else
        {
            m_ActiveCollectionStatic.Remove(lPickupBase);
        }
    }

    private void OnDrawGizmos()
    {
        // Bounds stores half-sizes, while DrawWireCube takes full sizes, hence the doubling.
        Gizmos.DrawWireCube( m_CollisionBounds.center, m_CollisionBounds.extents * 2 );
        Gizmos.DrawWireCube( m_MagnetBounds.center, m_MagnetBounds.extents * 2 );
        Gizmos.DrawWireCube( m_DoubleJumpBounds.center, m_DoubleJumpBounds.extents * 2 );
    }

    //
    // Pickup Handler Class
    //
    [System.Serializable]
    public class PickupHandler
    {
        public string m_Callback = string.Empty;

        public event System.Action< PickupHandler > OnUpdate;
        public event System.Action< PickupHandler > OnTimeEnd;
        public event System.Action< PickupHandler > OnDestroy;

        public string m_FlashCallback = string.Empty;
        public AudioSource m_SoundEffect;
        public AudioPoolClip m_LoopigSound;
        public ParticleSystem m_EffectLooping;

        private ePickups m_Pickup = ePickups.None;
        private float m_TimeLeft = 0.0f;
        private float m_MaxTime = 0.0f;
        /// <summary>
        /// Reciprocal of the maximum time, kept up to date by Reset and AddTime.
        /// </summary>
        private float m_OOMaxTime = 0.0f;
        private bool m_Paused = false;
        private PickupBase m_ParentObject = null;
        private float m_Cooldown = 0.0f;
        private bool m_Flash = false;

        /// <summary>
        /// Base volume of the looping sound before fading and time scaling in Update.
        /// </summary>
        private float m_Volume = 1.0f;

        private string m_Tag = null;

        public ePickups Pickup
        {
            get { return m_Pickup; }
        }

        public float Duration
        {
            get { return m_MaxTime; }
        }

        public float TimeLeft
        {
            get { return m_TimeLeft; }
        }

        public bool Paused
        {
            get { return m_Paused; }
        }

        // Pickup Tag
        public string Tag
        {
            get { return m_Tag; }
        }

        public PickupBase ParentObject
        {
            get { return m_ParentObject; }
        }

        /// <summary>
        /// Also records the source's current volume as the base used for fading.
        /// </summary>
        public AudioSource SoundEffect
        {
            set 
            {
                m_SoundEffect = value;
                m_Volume = m_SoundEffect.volume;
            }
        }

        internal PickupHandler( ePickups lPickup, PickupBase lPickupBase, string lTag, float lTime, float lCooldown )
        {
            m_Tag = lTag;
            m_Cooldown = lCooldown;
            m_MaxTime = m_TimeLeft = lTime;
            // A duration of 0 makes this float division infinite rather than throwing an
            // exception.
            m_OOMaxTime = 1.0f / lTime;
            m_Pickup = lPickup;
            m_ParentObject = lPickupBase;

            if ( m_Pickup != ePickups.None )
            {
                m_Callback = "PickupCallback_" + m_Pickup.ToString();
            }

            // Only invincibility gets flash messages, driven by m_FlashCurve in Update.
            if ( m_Pickup == ePickups.Invincibility )
            {
                m_FlashCallback = "PickupFlash_" + m_Pickup.ToString();
            }
        }

        internal bool Update()
        {
            if ( m_TimeLeft > 0.0f )
            {
                // Once the one-shot pickup sound finishes, the same source is switched to loop the
                // loop clip at pitch 1 and the clip's volume. Clearing m_LoopigSound makes this
                // happen only once per handler.
                if ( ( null != m_LoopigSound ) && ( null != m_SoundEffect ) && !m_SoundEffect.isPlaying )
				{
					m_SoundEffect.pitch = 1.0f;
					m_SoundEffect.loop = true;
                    m_SoundEffect.volume = m_Volume = m_LoopigSound.m_Volume;
					m_SoundEffect.clip = m_LoopigSound.m_Clip;
					m_SoundEffect.Play();
					m_LoopigSound = null;
				}

                if(!m_Paused)
                {
                    m_TimeLeft -= Time.deltaTime;
                    if ( !string.IsNullOrEmpty( m_FlashCallback ) )
                    {
                        // The flash curve is sampled at the time left and rounded, with 1 meaning
                        // flash on. The message is sent only when that state changes.
                        bool lFlash = Mathf.RoundToInt(SingletonMonoBehaviour<PickupManager>.Instance.m_FlashCurve.Evaluate(m_TimeLeft)) == 1;
                        if(m_Flash != lFlash)
                        {
                            m_Flash = lFlash;
                            SingletonMonoBehaviour<MiderelController>.Instance.BroadcastMessage(m_FlashCallback, m_Flash, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }

                if ( m_SoundEffect != null )
                {
                    // In the last second the volume drops by deltaTime per frame, so it reaches 0
                    // in about one second of play. Multiplying by timeScale silences the sound
                    // while the game's time scale is zero.
                    if(m_TimeLeft <= 1.0f)
                    {
                        // Fade out if less than 1 second left
                        m_Volume -= Time.deltaTime;
                    }

                    m_SoundEffect.volume = m_Volume * Time.timeScale;
                }

                if ( m_TimeLeft <= 0 )
                {
                    return TimeEnd();
                }
            }
            else if (m_Cooldown > 0)
            {
                m_Cooldown -= Time.deltaTime;

                if ( m_Cooldown <= 0 )
                {
                    Destroy( false );
                    return false;
                }
            }

            // OnUpdate listeners run on every tick that keeps the handler, both during the timer
            // and during the cooldown.
            if(OnUpdate != null)
            {
                OnUpdate( this );
            }

            return true;
        }

        /// <summary>
        /// Stops sound and looping effect; passing false nulls m_Callback so ClearPickup sends no
        /// end message.
        /// </summary>
        internal void Finish(bool lPlayCallback)
        {
            if ( !lPlayCallback )
            {
                m_Callback = null;
            }

            if( m_SoundEffect != null )
            {
                m_SoundEffect.Stop();
            }

            if ( m_EffectLooping != null )
            {
                m_EffectLooping.Stop();
            }
        }

        /// <summary>
        /// Listeners are cleared after OnDestroy fires, so each handler raises OnDestroy only once.
        /// </summary>
        public void Destroy(bool lPlayCallback)
        {
            Finish(lPlayCallback);
            if(OnDestroy != null)
            {
                OnDestroy( this );
            }
            ClearEventListeners();
        }

        private void ClearEventListeners()
        {
            OnDestroy = null;
            OnUpdate = null;
            OnTimeEnd = null;
        }

        /// <summary>
        /// With a cooldown, the end message is sent at once, the callback is nulled and the handler
        /// stays alive for the cooldown. Without a cooldown, the handler is destroyed and false is
        /// returned so the manager removes it. OnTimeEnd fires in both cases, before Destroy clears
        /// the listeners.
        /// </summary>
        private bool TimeEnd()
        {
            if ( SingletonMonoBehaviour<PickupManager>.Instance.m_PickupEndAudio != null)
            {
                SingletonMonoBehaviour<PickupManager>.Instance.m_PickupEndAudio.PlayClip();
            }

            if ( m_Cooldown > 0.0f )
            {
                m_TimeLeft = 0.0f;
                Finish(true);
                SingletonMonoBehaviour<MiderelController>.Instance.BroadcastMessage(m_Callback, false, SendMessageOptions.DontRequireReceiver);
                m_Callback = null;
                if(OnTimeEnd != null)
                {
                    OnTimeEnd( this );
                }
            }
            else
            {
                if(OnTimeEnd != null)
                {
                    OnTimeEnd( this );
                }
                Destroy( true );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets half of the current frame's deltaTime, so with similar frame times the next
        /// unpaused Update reaches 0 and runs TimeEnd.
        /// </summary>
        public void End()
        {
            // Just above one step
            m_TimeLeft = Time.deltaTime/2.0f;
        }

        /// <summary>
        /// Restarts the countdown without changing m_MaxTime, so Duration keeps reporting the first
        /// duration.
        /// </summary>
        internal void Reset( float lTime )
        {
            m_TimeLeft = lTime;
            m_OOMaxTime = 1.0f / lTime;
        }

        /// <summary>
        /// Raises the maximum when the added time exceeds it. For example, 4 s left on a 10 s
        /// pickup plus 10 s gives 14 s left and a new maximum of 14.
        /// </summary>
        internal void AddTime( float lAddedTime )
        {
            m_TimeLeft += lAddedTime;
            if ( m_TimeLeft > m_MaxTime )
            {
                m_MaxTime = m_TimeLeft;
                m_OOMaxTime = 1.0f / m_MaxTime;
            }
        }

        /// <summary>
        /// Does nothing when the state is unchanged. Pausing forces the flash off; resuming
        /// restarts the sound and effect.
        /// </summary>
        internal void Pause( bool lPause )
        {
            if ( m_Paused == lPause )
            {
                return;
            }

            m_Paused = lPause;

            if ( lPause )
            {
                if ( m_SoundEffect != null && m_SoundEffect.isPlaying )
                {
                    m_SoundEffect.Pause();
                }

                if ( m_EffectLooping != null )
                {
                    m_EffectLooping.Stop();
                }

                if ( !string.IsNullOrEmpty( m_FlashCallback ) )
                {
                    m_Flash = false;
                    SingletonMonoBehaviour<MiderelController>.Instance.BroadcastMessage( m_FlashCallback, m_Flash, SendMessageOptions.DontRequireReceiver );
                }
            }
            else
            {
                if ( m_SoundEffect != null )
                {
                    m_SoundEffect.Play();
                }

                if ( m_EffectLooping != null )
                {
                    m_EffectLooping.Play();
                }
            }

        }

        internal bool IsPaused()
        {
            return m_Paused;
        }

        /// <summary>
        /// Adds a fraction of the maximum time, capped at the maximum. For example, 0.25 on a 10 s
        /// pickup with 8 s left would give 10.5, which is capped to 10.
        /// </summary>
        public void ExtraTime( float lPercent )
        {
            m_TimeLeft += lPercent * m_MaxTime;
            if ( m_TimeLeft > m_MaxTime )
            {
                m_TimeLeft = m_MaxTime;
            }
        }

        /// <summary>
        /// With the cooldown at zero, TimeEnd destroys the handler instead of starting a cooldown.
        /// </summary>
        public void StopCooldown()
        {
            m_Cooldown = 0.0f;
        }
    }

    /// <summary>
    /// Weighted pickup table for one coin jump upgrade level, used by GetCoinJumpPickup.
    /// </summary>
    [System.Serializable]
    public class CoinJumpUpgrade
    {
        public CoinJumpPickup[] m_Pickups;
    }

    [System.Serializable]
    public class CoinJumpPickup
    {

        [ResourceMan.ResManAsset("Prefabs/Models/Pickups")]
        public string m_PickupPath;

        /// <summary>
        /// Relative chance of this entry; entries with 0 or less are skipped when choosing.
        /// </summary>
        public int m_PickupWeight;
    }
}

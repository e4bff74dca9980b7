/*
 * Game-scene trolley that extends the base with rig following, distance-driven wheel spin, sparks,
 * a floor shadow, copter parts and a trail effect. Once loaded, each LateUpdate spins the wheels
 * by the distance moved and places the shadow floor. It moves the rotor blades onto the
 * controller's transforms and snaps chassis and handle onto the character's trolley bones. Below a
 * chassis scale of 0.1 it hides the trolley. Four spark emitters found in Awake fire at random
 * intervals of distance while on the ground, and on character actions on high performance devices.
 * A finished material load shows the shadow and applies the track tint.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.FFBundleManager;

public class TrolleyGame : TrolleyBase
{
    [SerializeField]
    private Transform m_RotorBlades;

    [SerializeField] 
    private Transform m_Boosters;

    [SerializeField]
    private Transform m_TrolleyFloorTransform;

    [SerializeField]
    private Material m_ShadowMaterial;

    [SerializeField]
    private GameObject m_ShadowGO;

    [SerializeField]
    private Vector3 m_FloorOffset;

    /// <summary>
    /// Order is LF, RF, LB, RB; Duck relies on indices 2 and 3 being the back pair.
    /// </summary>
    private List<ParticleSystem> m_Sparks;

    private Transform m_TrolleyChassisBoneTransform;
    private Transform m_TrolleyHandleBoneTransform;
    private ParticleSystem m_TrailEmitter;
    /// <summary>
    /// Distance left before the next random spark; it starts at 10 and is reset to 15 to 29 after
    /// each spark.
    /// </summary>
    private float m_SparksDistance = 10.0f;

    public ParticleSystem TrailEmitter
    {
        get { return m_TrailEmitter; }
        set 
        {

            m_TrailEmitter = value;
            if (m_TrailEmitter != null)
            {
                // A newly assigned emitter is stopped, so it does not play until started
                // elsewhere.
                m_TrailEmitter.Stop();
            }
            else
            {
                m_TrailEmitter = null;
            }
        }
    }

    #region mono callbacks
    public override void Awake()
    {
        base.Awake();

        m_Sparks = new List<ParticleSystem>();
        // Awake needs m_TrolleyFloorTransform assigned and these four children present, each with
        // a ParticleSystem.
        m_Sparks.Add(m_TrolleyFloorTransform.FindChild("WheelSparks/SparksLF").GetComponent<ParticleSystem>());
        m_Sparks.Add(m_TrolleyFloorTransform.FindChild("WheelSparks/SparksRF").GetComponent<ParticleSystem>());
        m_Sparks.Add(m_TrolleyFloorTransform.FindChild("WheelSparks/SparksLB").GetComponent<ParticleSystem>());
        m_Sparks.Add(m_TrolleyFloorTransform.FindChild("WheelSparks/SparksRB").GetComponent<ParticleSystem>());

        // The shadow stays hidden until the material load completes.
        ShowShadow(false);
    }

    public override void Start()
    {
        base.Start();

        if (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH)
        {
            // Action-driven sparks are hooked up only at the HIGH performance level.
            SingletonMonoBehaviour<MiderelController>.Instance.CharacterActionCallback += CharacterActionCallback;
        }
    }

    /// <summary>
    /// Does not call the base, so the curve-driven handle swing is replaced here by following the
    /// handle bone.
    /// </summary>
    protected override void LateUpdate()
    {
        if (m_Loaded)
        {
            UpdateWheels();
            UpdateFloor();
            if (m_RotorBlades != null)
            {
                m_RotorBlades.position = SingletonMonoBehaviour<MiderelController>.Instance.m_MiderelTransform.position;
                m_RotorBlades.rotation = SingletonMonoBehaviour<MiderelController>.Instance.m_MiderelAnimationTransform.rotation;
            }

            if (m_TrolleyChassisBoneTransform == null)
            {
                // Bones are looked up once; if the chassis bone comes back null, the lookup
                // repeats next frame, and FollowTransform skips nulls meanwhile.
                m_TrolleyChassisBoneTransform = SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterHandler.GetBone("MainRoot/TrolleyMasterNode/Trolley_Chassis");
                m_TrolleyHandleBoneTransform = SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterHandler.GetBone("MainRoot/TrolleyMasterNode/Trolley_Chassis/HandPedal");
            }

            FollowTransform(m_TrolleyChassisTransform, m_TrolleyChassisBoneTransform);
            FollowTransform(m_TrolleyHandleTransform, m_TrolleyHandleBoneTransform);

            if (m_TrolleyChassisTransform != null)
            {
                // In this method m_TrolleyOn is set when the trolley is hidden and cleared when it
                // is shown, so each switch runs once per scale crossing; both switches need the
                // handle object.
                if (m_TrolleyChassisTransform.localScale.x < 0.1f )
                {
                    if (!m_TrolleyOn && m_Trolley_HandleGO != null)
                    {
                        m_Trolley_HandleGO.SetActive(false);
                        m_Trolley_ChassisGO.SetActive(false);
                        ShowShadow(false);
                        m_TrolleyOn = true;
                    }
                }
                else if (m_TrolleyOn && m_Trolley_HandleGO != null)
                {
                    m_Trolley_HandleGO.SetActive(true);
                    m_Trolley_ChassisGO.SetActive(true);
                    ShowShadow(true);
                    m_TrolleyOn = false;
                }
            }
        }
    }
    #endregion mono callbacks

    #region Public Methods
    protected override void UpdateWheels()
    {
        if (m_Wheels == null || m_Wheels.Count == 0 || m_WheelRadius == 0)
            return;

        float lAngle = 0;
        float lDistance = Vector3.Distance(m_LastPosition, m_Transform.position);
        float lCircumference = (2f * Mathf.PI * m_WheelRadius);

        // Example: a radius of 0.5 gives a circumference of about 3.1416, so moving 0.1 units
        // turns the wheels about 11.46 degrees.
        lAngle = (360.0f * lDistance) / lCircumference;

        Plane lPlane = new Plane(m_Transform.forward, m_Transform.position);
        if ( m_Sparks != null && SingletonMonoBehaviour<MiderelController>.Instance.OnGround)
        {
            // The spark countdown drains only while the controller reports being on the ground.
            m_SparksDistance -= lDistance;
            if (m_SparksDistance < 0)
            {
                RandomSpark();
                SparksDistance();
            }
        }

        // The plane passes through the current position, facing forward, and position plus forward
        // always lies in front of it; the angle is negated when the last position also lies in
        // front, that is when the trolley moved backward.
        if (lPlane.GetSide(m_LastPosition) == lPlane.GetSide(m_Transform.position + m_Transform.forward))
            lAngle = -lAngle;

        Vector3 lTempVector = Vector3.zero;
        for (int iLoop = 0; iLoop < m_Wheels.Count; iLoop++)
        {
            if (m_Wheels[iLoop] != null)
            {
                lTempVector.x = lAngle;
                m_Wheels[iLoop].Rotate(lTempVector);
            }
        }
        m_LastPosition = m_Transform.position;
    }

    public override void UpdateFloor()
    {
        if (m_ShadowMaterial != null)
        {
            Color lColor = m_ShadowMaterial.color;
            if (m_Transform.localScale.x > 0.1f)
            {
                
                if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Endless )
                {
                    // Alpha peaks at a trolley-to-floor distance of 0.5; a distance of 0.8 gives
                    // 0.7, and 1.5 or more gives 0.
                    lColor.a = 1 - Mathf.Clamp01(Mathf.Abs(Vector3.Distance(m_Transform.position, SingletonMonoBehaviour<MiderelController>.Instance.FloorPosition) - 0.5f));
                    m_ShadowMaterial.color = lColor;

                    m_TrolleyFloorTransform.position = SingletonMonoBehaviour<MiderelController>.Instance.FloorPosition;
                    m_TrolleyFloorTransform.rotation = Quaternion.identity;
                }
                else
                {
                    // Outside Endless, the shadow uses fixed alpha and follows the chassis plus
                    // m_FloorOffset, with this object's rotation.
                    lColor.a = 0.7f;
                    m_ShadowMaterial.color = lColor;
                    m_TrolleyFloorTransform.position = m_Trolley_ChassisGO.transform.position + m_FloorOffset;
                    m_TrolleyFloorTransform.rotation = transform.rotation;
                }
            }
            else
            {
                // A shrunken chassis makes the shadow fully transparent.
                lColor.a = 0.0f;
                m_ShadowMaterial.color = lColor;
            }
        }
    }

    /// <summary>
    /// Turning on activates the rotor, activates the boosters only for the large form, and
    /// broadcasts Open; turning off only broadcasts Close and leaves both objects active until
    /// Reset.
    /// </summary>
    public void TrollCopterState(bool lState, bool lLarge)
    {
        if (lState)
        {
            m_RotorBlades.gameObject.SetActive(true);
            if (lLarge)
            {
                m_Boosters.gameObject.SetActive(true);
            }
            else
            {
                m_Boosters.gameObject.SetActive(false);
            }
            m_RotorBlades.BroadcastMessage("Open");
        }
        else
        {
            m_RotorBlades.BroadcastMessage("Close");
        }
    }

    public void ReturnHandle()
    {

    }

    public void Reset()
    {
        m_RotorBlades.gameObject.SetActive(false);
        m_Boosters.gameObject.SetActive(false);
    }

    protected override void Unload()
    {
        base.Unload();
        // The shadow stays hidden until the next material arrives.
        ShowShadow(false);
    }

    protected override void OnTrollyMaterialComplete(AssetBundleLoadedArgs obj)
    {
        base.OnTrollyMaterialComplete(obj);
        // Runs after the base has set the material to white, so the track tint replaces that
        // color.
        ShowShadow(true);
        WorldTint();
    }

    #endregion Public Methods

    #region Private Methods
    private void ShowShadow(bool lShow)
    {
        if (m_ShadowGO != null)
        {
            m_ShadowGO.SetActive(lShow);
        }
    }


    public void WorldTint()
    {
        if ( m_Material != null )
        {
            // Uses TrackTintMgr's current tint; without a material this does nothing.
            m_Material.color = SingletonMonoBehaviour<TrackTintMgr>.Instance.CurrentTint;
        }
    }

    void CharacterActionCallback(MiderelController.eAction lAction)
    {
        // The ufo_cart and magiccarpet_cart trolleys never spark.
        if (m_CurrentTrolleyName != "ufo_cart" && m_CurrentTrolleyName != "magiccarpet_cart")
        {
            if (m_Sparks == null)
                return;
            switch (lAction)
            {
                // Land emits 5 per emitter, Duck 3 on each back emitter, and Slam 15 per emitter;
                // each restarts the countdown so a random spark does not follow right away.
                case MiderelController.eAction.Land:
                    for (int iLoop = 0; iLoop < m_Sparks.Count; iLoop++)
                    {
                        m_Sparks[iLoop].Emit(5);
                    }
                    SparksDistance();
                    break;
                case MiderelController.eAction.Duck:
                    m_Sparks[2].Emit(3);
                    m_Sparks[3].Emit(3);
                    SparksDistance();
                    break;
                case MiderelController.eAction.Slam:
                    for (int iLoop = 0; iLoop < m_Sparks.Count; iLoop++)
                    {
                        m_Sparks[iLoop].Emit(15);
                    }
                    SparksDistance();
                    break;
            }
        }
    }

    public void SparksDistance()
    {
        // Integer Random.Range excludes the maximum, so this gives 15 to 29.
        m_SparksDistance = UnityEngine.Random.Range(15, 30);
    }

    public void RandomSpark()
    {
        if (m_CurrentTrolleyName != "ufo_cart" && m_CurrentTrolleyName != "magiccarpet_cart")
        {
            // Integer Random.Range excludes the maximum, so the index runs from 0 to Count minus
            // 1.
            m_Sparks[UnityEngine.Random.Range(0,m_Sparks.Count)].Emit(3);
        }
    }

    /// <summary>
    /// Replaces any existing trail with a copy of the given object, taking its ParticleSystem from
    /// the root or the first child that has one. It parents the copy under the controller's
    /// character anchor, not under the trolley; base Unload also destroys it.
    /// </summary>
    public void AttachTrolleyTrail(GameObject lParticleSystem)
    {
        if (lParticleSystem != null)
        {
            RemoveTrolleyTrail();
            m_Trolley_TrailGO = UnityEngine.Object.Instantiate(lParticleSystem.gameObject) as GameObject;
            Transform lTransform = m_Trolley_TrailGO.transform;
            TrailEmitter = m_Trolley_TrailGO.GetComponent<ParticleSystem>();
            if (TrailEmitter == null)
            {
                TrailEmitter = m_Trolley_TrailGO.GetComponentInChildren<ParticleSystem>();
            }

            Generic.ObjectAttach(lTransform, SingletonMonoBehaviour<MiderelController>.Instance.m_CharacterAnchor);
        }
    }

    public void RemoveTrolleyTrail()
    {
        if ( m_Trolley_TrailGO != null )
        {
            UnityEngine.Object.Destroy(m_Trolley_TrailGO);
            m_Trolley_TrailGO = null;
            // Goes through the setter, which leaves the emitter null.
            TrailEmitter = null;
        }
    }
    #endregion Private Methods
}

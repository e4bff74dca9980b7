using System;
using UnityEngine;

/// <summary>
/// A collectable object in the world. Its tag names the pickup in PickupManager; it is in
/// PickupManager's collection while enabled, and is pulled towards the runner by the magnet.
/// </summary>
public class PickupBase : MonoBehaviour, ValidationUtility.IValidatable
{
    [Flags]
    public enum eBehaviour
    {
        None = 0,
        NoAudio = 1 << 0,
        DontDisableOnCollect = 1 << 1,
        OnlyConsiderZ = 1 << 2,
        IgnoredByPickup = 1 << 3,
        IgnoredByMagnet = 1 << 4,
        NoCoinRotation = 1 << 5,
    }

    public eBehaviour m_BehaviourFlags = eBehaviour.None;

    [SerializeField]
    private bool m_Static = true;

    [NonSerialized]
    public Transform m_Transform;
    [NonSerialized]
    public CoinPickup m_CoinPickup;
    [NonSerialized]
    public bool m_AttractMagnet;
    [NonSerialized]
    public bool m_AttractDoubleJump;

    public bool InternalStatic
    {
        get { return m_Static; }
    }

    public virtual void Awake()
    {
        m_Transform = transform;
    }

    public virtual void OnEnable()
    {
        m_AttractMagnet = false;
        m_AttractDoubleJump = false;

        if (SingletonMonoBehaviour<PickupManager>.Instance != null)
        {
            SingletonMonoBehaviour<PickupManager>.Instance.CollectionRegisterPickup(this);
        }
    }

    public virtual void OnDisable()
    {
        if (SingletonMonoBehaviour<PickupManager>.Instance != null)
        {
            SingletonMonoBehaviour<PickupManager>.Instance.CollectionReleasePickup(this);
        }
    }

    public virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Moves towards the target by pStrength units a second, without overshooting it.
    /// </summary>
    public void Attract(Vector3 pTarget, float pStrength)
    {
        m_Transform.position = Vector3.MoveTowards(m_Transform.position, pTarget, pStrength * Time.deltaTime);
    }

    public virtual void OnPickup()
    {
    }

    public virtual void RunValidation()
    {
        if (string.IsNullOrEmpty(tag) || tag == "Untagged")
        {
            throw new ValidationException("Expected a pickup tag on " + name, gameObject, null);
        }
    }
}

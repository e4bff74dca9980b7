using System;
using UnityEngine;

/// <summary>
/// One pickup definition of PickupManager.m_Pickups. m_Name is the tag that world pickups carry.
/// A pickup with m_Collect is handed to the runner's PickupCollect_ receiver; otherwise a positive
/// m_Duration makes it a timed power-up.
/// </summary>
[Serializable]
public class Pickup
{
    public string m_Name;
    public ePickups m_Type = ePickups.None;
    public int m_Value = 1;
    public float m_Duration;
    public float m_UpgradeDuration;
    public bool m_AddTime;
    public float m_CoolDown;
    public bool m_Collect;
    public bool m_PitchChange;
    public AudioPoolClip m_AudioOnPickedUp;
    public AudioPoolClip m_AudioLoop;
    public ParticleSystem m_EffectOnPickedUp;
    public ParticleSystem m_EffectLooping;
}

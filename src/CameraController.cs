/*
 * Places the main camera each LateUpdate at the focus transform's position plus an offset, and
 * aims it at the focus plus a look offset; both offsets come from the active named CameraUse.
 * BeginUse starts a linear blend from the current offsets to the new use's offsets, UpdateCamera
 * advances that blend by the frame time, and Snap finishes it at once. A use name with no entry
 * falls back to one shared default use. Until a use is begun, the first update that has a focus
 * and a camera begins "Follow" instantly. A shake adds a random displacement that fades out over
 * its duration.
 */
using System;
using UnityEngine;

/// <summary>
/// Moves the main camera after the focus transform. Each named use (Follow, FollowCutscene,
/// FollowBossChase ...) gives an offset from the focus and a point to look at; switching use blends
/// over a time or cuts at once. Shakes are added on top.
/// </summary>
public class CameraController : SingletonMonoBehaviour<CameraController>
{
    [Serializable]
    public class CameraUse
    {
        public string m_Name;
        public Vector3 m_Offset = new Vector3(0.0f, 3.0f, -6.0f);
        public Vector3 m_LookOffset = new Vector3(0.0f, 1.0f, 4.0f);
        public float m_FieldOfView = 60.0f;
    }

    [SerializeField]
    private Camera m_MainCamera;
    [SerializeField]
    private CameraUse[] m_Uses = new CameraUse[0];
    [SerializeField]
    private float m_DefaultBlendTime = 0.5f;

    public Transform focusTransform;
    public TrackCurveAnimator trackCurveAnimator;

    /// <summary>
    /// Shared fallback for every unknown name; FindUse only renames it, so all unknown names get
    /// the same offsets and field of view.
    /// </summary>
    private CameraUse m_DefaultUse = new CameraUse();
    private CameraUse m_CurrentUse;
    private Vector3 m_FromOffset;
    private Vector3 m_FromLookOffset;
    private Vector3 m_Offset;
    private Vector3 m_LookOffset;
    private float m_BlendTime;
    private float m_BlendElapsed;
    private float m_ShakeTimeLeft;
    private float m_ShakeDuration;
    private float m_ShakeStrength;

    public Camera mainCamera
    {
        get { return m_MainCamera; }
    }

    public Transform mainCameraTransform
    {
        get { return m_MainCamera.transform; }
    }

    public void BeginUse(string pName, bool pInstant = false)
    {
        BeginUse(pName, pInstant ? 0.0f : m_DefaultBlendTime);
    }

    public void BeginUse(string pName, float pBlendTime)
    {
        CameraUse lUse = FindUse(pName);
        // A new use blends from wherever the camera is now, even part way through another blend.
        m_FromOffset = m_CurrentUse != null ? m_Offset : lUse.m_Offset;
        m_FromLookOffset = m_CurrentUse != null ? m_LookOffset : lUse.m_LookOffset;

        m_CurrentUse = lUse;
        // A negative blend time is treated as zero, which cuts at once through Snap.
        m_BlendTime = Mathf.Max(0.0f, pBlendTime);
        m_BlendElapsed = 0.0f;
        if (m_MainCamera != null)
        {
            // The field of view switches immediately; only the offsets blend.
            m_MainCamera.fieldOfView = lUse.m_FieldOfView;
        }
        if (m_BlendTime <= 0.0f)
        {
            Snap();
        }
    }

    /// <summary>
    /// Puts the camera straight at its target for the current use.
    /// </summary>
    public void Snap()
    {
        m_BlendElapsed = m_BlendTime;
        // Setting elapsed to the full blend time makes UpdateCamera compute a factor of 1 without
        // advancing time.
        UpdateCamera(0.0f);
    }

    public void DoCamersShake(float pDuration, float pStrength)
    {
        // The duration is kept above zero only because it divides in the fade; the time left keeps
        // the raw value, so a zero or negative duration adds no shake.
        m_ShakeDuration = Mathf.Max(0.0001f, pDuration);
        m_ShakeTimeLeft = pDuration;
        m_ShakeStrength = pStrength;
    }

    private CameraUse FindUse(string pName)
    {
        for (int i = 0; i < m_Uses.Length; ++i)
        {
            if (m_Uses[i].m_Name == pName)
            {
                return m_Uses[i];
            }
        }
        m_DefaultUse.m_Name = pName;
        return m_DefaultUse;
    }

    private void LateUpdate()
    {
        UpdateCamera(Time.deltaTime);
    }

    private void UpdateCamera(float pDeltaTime)
    {
        if (focusTransform == null || m_MainCamera == null)
        {
            return;
        }
        if (m_CurrentUse == null)
        {
            // Instant, so BeginUse already runs Snap and UpdateCamera with the new use, and this
            // frame has nothing left to do.
            BeginUse("Follow", true);
            return;
        }

        m_BlendElapsed += pDeltaTime;
        // Example: a 0.5 s blend after 0.2 s gives 0.4, so the offset sits 40% of the way from the
        // old values to the new use.
        float lT = m_BlendTime > 0.0f ? Mathf.Clamp01(m_BlendElapsed / m_BlendTime) : 1.0f;
        m_Offset = Vector3.Lerp(m_FromOffset, m_CurrentUse.m_Offset, lT);
        m_LookOffset = Vector3.Lerp(m_FromLookOffset, m_CurrentUse.m_LookOffset, lT);

        Vector3 lFocus = focusTransform.position;
        Transform lCamera = m_MainCamera.transform;
        lCamera.position = lFocus + m_Offset;

        if (m_ShakeTimeLeft > 0.0f)
        {
            m_ShakeTimeLeft -= pDeltaTime;
            // The displacement shrinks with the share of shake time left: strength 2 with half the
            // duration left moves the camera by up to 2 × 0.5 × 0.1 = 0.1 units.
            lCamera.position += UnityEngine.Random.insideUnitSphere * m_ShakeStrength * Mathf.Clamp01(m_ShakeTimeLeft / m_ShakeDuration) * 0.1f;
        }

        // The aim is set after the shake, so the camera still looks at the unshaken look point.
        lCamera.LookAt(lFocus + m_LookOffset);
    }
}

using System;
using UnityEngine;

/// <summary>
/// Holds the world tint applied to characters, trolleys and the boss, blending to a new colour over
/// a given time and announcing each change.
/// </summary>
public class TrackTintMgr : SingletonMonoBehaviour<TrackTintMgr>
{
    [SerializeField]
    private Color m_CurrentTint = Color.white;

    private Color m_FromTint;
    private Color m_TargetTint;
    private float m_BlendTime;
    private float m_BlendElapsed;
    private bool m_Blending;

    public event Action<Color> OnTintChanged;

    public Color CurrentTint
    {
        get { return m_CurrentTint; }
    }

    /// <summary>
    /// A time of zero or less applies the colour at once.
    /// </summary>
    public void SetColor(Color pColor, float pTime)
    {
        if (pTime <= 0.0f)
        {
            m_Blending = false;
            ApplyTint(pColor);
            return;
        }

        m_FromTint = m_CurrentTint;
        m_TargetTint = pColor;
        m_BlendTime = pTime;
        m_BlendElapsed = 0.0f;
        m_Blending = true;
    }

    private void Update()
    {
        if (m_Blending)
        {
            m_BlendElapsed += Time.deltaTime;
            float lT = Mathf.Clamp01(m_BlendElapsed / m_BlendTime);
            m_Blending = lT < 1.0f;
            ApplyTint(Color.Lerp(m_FromTint, m_TargetTint, lT));
        }
    }

    private void ApplyTint(Color pColor)
    {
        m_CurrentTint = pColor;
        if (OnTintChanged != null)
        {
            OnTintChanged(pColor);
        }
    }
}

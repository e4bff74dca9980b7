using System;

/// <summary>
/// Idle fidgets for a character: one of the animations plays at a random interval between the two
/// times, then the idle resumes.
/// </summary>
[Serializable]
public class TwitchInfo
{
    public string[] m_Animations = new string[0];
    public string m_IdleAnimation;
    public float m_MinInterval = 3.0f;
    public float m_MaxInterval = 6.0f;
}

using UnityEngine;

/// <summary>
/// A sound effect that plays one of its clips at random.
/// </summary>
public class AudioPoolRandomClip : AudioPoolClip
{
	public AudioClip[] m_Clips;

	public override AudioClip GetClip()
	{
		if (m_Clips == null || m_Clips.Length == 0)
		{
			return m_Clip;
		}
		return m_Clips[Random.Range(0, m_Clips.Length)];
	}
}

using UnityEngine;

/// <summary>
/// A sound effect: its clip and volume, played on a given AudioSource or on this object's own.
/// </summary>
public class AudioPoolClip : MonoBehaviour
{
	public AudioClip m_Clip;

	[Range(0f, 1f)]
	public float m_Volume = 1f;

	private AudioSource m_LastSource;

	private float m_Pitch = 1f;

	/// <summary>
	/// Pitch of the sound playing and of the next plays.
	/// </summary>
	public float Pitch
	{
		get { return m_Pitch; }
		set
		{
			m_Pitch = value;
			if (m_LastSource != null)
			{
				m_LastSource.pitch = value;
			}
		}
	}

	/// <summary>
	/// The source playing the clip; null when there is no clip.
	/// </summary>
	public AudioSource PlayClip(AudioSource pSource = null)
	{
		AudioSource lSource = Prepare(pSource);
		if (lSource != null)
		{
			lSource.Play();
		}
		return lSource;
	}

	public void PlayClipTimed(float pDelay)
	{
		AudioSource lSource = Prepare(null);
		if (lSource != null)
		{
			lSource.PlayDelayed(pDelay);
		}
	}

	public void Stop()
	{
		if (m_LastSource != null)
		{
			m_LastSource.Stop();
		}
	}

	public bool IsPlaying()
	{
		return m_LastSource != null && m_LastSource.isPlaying;
	}

	/// <summary>
	/// The clip the next play uses.
	/// </summary>
	public virtual AudioClip GetClip()
	{
		return m_Clip;
	}

	// Null when there is nothing to play.
	private AudioSource Prepare(AudioSource pSource)
	{
		AudioClip lClip = GetClip();
		if (lClip == null)
		{
			return null;
		}
		if (pSource == null)
		{
			pSource = GetComponent<AudioSource>();
			if (pSource == null)
			{
				pSource = gameObject.AddComponent<AudioSource>();
			}
		}
		pSource.clip = lClip;
		pSource.volume = m_Volume;
		pSource.pitch = m_Pitch;
		m_LastSource = pSource;
		return pSource;
	}
}

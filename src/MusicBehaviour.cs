using System;
using UnityEngine;

/// <summary>
/// Plays one music track and one ambient loop at a time, chosen by enum; clips are looked up by the
/// enum name.
/// </summary>
public class MusicBehaviour : SingletonMonoBehaviour<MusicBehaviour>
{
    public enum Music
    {
        None,
        Menu,
        Endless,
        Boss,
    }

    public enum eAmbient
    {
        None,
        Menu,
        Endless,
    }

    [Serializable]
    public class NamedClip
    {
        public string m_Name;
        public AudioClip m_Clip;
    }

    [SerializeField]
    private AudioSource m_MusicSource;
    [SerializeField]
    private AudioSource m_AmbientSource;
    [SerializeField]
    private NamedClip[] m_MusicClips = new NamedClip[0];
    [SerializeField]
    private NamedClip[] m_AmbientClips = new NamedClip[0];

    private Music m_Playing = Music.None;
    private eAmbient m_PlayingAmbient = eAmbient.None;

    public Music playing
    {
        get { return m_Playing; }
        set
        {
            // Setting the track already playing does not restart it.
            if (m_Playing != value)
            {
                m_Playing = value;
                // Clip names must match the enum names exactly; None passes null, which only stops
                // the source.
                PlayOn(m_MusicSource, m_MusicClips, value == Music.None ? null : value.ToString());
            }
        }
    }

    public eAmbient PlayingAmbient
    {
        get { return m_PlayingAmbient; }
        set
        {
            if (m_PlayingAmbient != value)
            {
                m_PlayingAmbient = value;
                PlayOn(m_AmbientSource, m_AmbientClips, value == eAmbient.None ? null : value.ToString());
            }
        }
    }

    public void PauseMusic(bool pPause)
    {
        if (m_MusicSource == null)
        {
            return;
        }

        if (pPause)
        {
            m_MusicSource.Pause();
        }
        else
        {
            m_MusicSource.UnPause();
        }
    }

    private void PlayOn(AudioSource pSource, NamedClip[] pClips, string pName)
    {
        if (pSource == null)
        {
            return;
        }

        // Stopped before the lookup, so a name with no matching clip leaves the source silent.
        pSource.Stop();
        if (pName == null)
        {
            return;
        }

        for (int i = 0; i < pClips.Length; ++i)
        {
            if (pClips[i].m_Name == pName)
            {
                pSource.clip = pClips[i].m_Clip;
                // Set on every play, so every track loops whatever the source was set to.
                pSource.loop = true;
                pSource.Play();
                return;
            }
        }
    }
}

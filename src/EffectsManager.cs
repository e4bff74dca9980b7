/*
 * Switches named presentation states, each applying music, ambience, character tint and zone
 * particles, and supplying the draw distance. DoEffect always records the state, but applies it at
 * once only in the Endless or Boss game state. It also remembers the last state set outside Boss,
 * so that OnGameStateBegan, subscribed in Start, can restore it when the game re-enters Endless.
 * Start must run after GameController's instance exists.
 */
using System;
using UnityEngine;

/// <summary>
/// Named presentation states of the run (a theme's zone, transition, boss ...): each sets the music,
/// ambience, character tint, draw distance and zone particles. Returning to Endless from the boss
/// restores the state the track set last.
/// </summary>
public class EffectsManager : SingletonMonoBehaviour<EffectsManager>
{
    [Serializable]
    public class EffectsState
    {
        public string m_Name;
        public Color characterTint = Color.white;
        public MusicBehaviour.Music m_Music = MusicBehaviour.Music.Endless;
        public MusicBehaviour.eAmbient m_Ambient = MusicBehaviour.eAmbient.Endless;
        public float m_MaxDrawDistance = 200.0f;
        public GameObject m_ZoneParticles;
    }

    [SerializeField]
    private EffectsState[] m_EffectsStates = new EffectsState[0];
    [Tooltip("State used until the track names one")]
    [SerializeField]
    private string m_DefaultEffect = "Endless";
    [SerializeField]
    private float m_DefaultMaxDrawDistance = 200.0f;

    private EffectsState m_Current;
    /// <summary>
    /// The state to return to after the boss: the last one set outside the Boss game state.
    /// </summary>
    private EffectsState m_EndlessState;

    public void Start()
    {
        // When no state has the default name both are null; GetMaxDrawDistance then falls back and
        // the return from the boss changes nothing.
        m_Current = m_EndlessState = FindEffectsState(m_DefaultEffect);
        SingletonMonoBehaviour<GameController>.Instance.OnDidBeginState += OnGameStateBegan;
    }

    /// <summary>
    /// Coming back from the boss, the track's last state returns.
    /// </summary>
    private void OnGameStateBegan(GameController.State pOldState, GameController.State pNewState)
    {
        // Example: the track sets "Jungle" and the boss sets its own state; m_EndlessState stays
        // "Jungle", so entering Endless replays it.
        if (pNewState == GameController.State.Endless && m_EndlessState != null && m_Current != m_EndlessState)
        {
            DoEffect(m_EndlessState.m_Name);
        }
    }

    public EffectsState FindEffectsState(string pName)
    {
        for (int i = 0; i < m_EffectsStates.Length; ++i)
        {
            // With duplicate names the first state wins.
            if (m_EffectsStates[i].m_Name == pName)
            {
                return m_EffectsStates[i];
            }
        }
        return null;
    }

    public void DoEffect(string pName)
    {
        EffectsState lState = FindEffectsState(pName);
        if (lState == null)
        {
            Debug.LogError("[EffectsManager] Unknown effects state: " + pName);
            return;
        }

        // Re-applying the current state leaves its particles on.
        if (m_Current != null && m_Current.m_ZoneParticles != null && m_Current != lState)
        {
            m_Current.m_ZoneParticles.SetActive(false);
        }
        m_Current = lState;
        GameController.State lGameState = SingletonMonoBehaviour<GameController>.Instance.state;
        if (lGameState != GameController.State.Boss)
        {
            m_EndlessState = lState;
        }

        // During a run the new state shows at once; before it, the intro's end starts it.
        if (lGameState == GameController.State.Endless || lGameState == GameController.State.Boss)
        {
            PlayCurrentEffectMusic();
            PlayCurretZoneParticles();
            SingletonMonoBehaviour<TrackTintMgr>.Instance.SetColor(lState.characterTint, 1.0f);
        }
    }

    public void PlayCurrentEffectMusic()
    {
        if (m_Current != null)
        {
            SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = m_Current.m_Music;
            SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayingAmbient = m_Current.m_Ambient;
        }
    }

    public void PlayCurretZoneParticles()
    {
        if (m_Current != null && m_Current.m_ZoneParticles != null)
        {
            m_Current.m_ZoneParticles.SetActive(true);
        }
    }

    public float GetMaxDrawDistance()
    {
        // m_Current is null only before Start or when the default state was not found.
        return m_Current != null ? m_Current.m_MaxDrawDistance : m_DefaultMaxDrawDistance;
    }
}

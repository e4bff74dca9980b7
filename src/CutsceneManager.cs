/*
 * Plays one cutscene at a time, chosen by name from a serialized list. PlayCutscene resets the
 * clock and event cursor and starts the Animation clip of the same name. Update then advances the
 * clock with scaled frame time, sends the due events in array order through SendEvent, and at the
 * end either loops or clears the current cutscene. Pause and resume stop the clock and set the
 * clip's speed to 0 or 1. m_Current is the shared state: null means nothing plays, and an event
 * may replace it in the middle of a frame.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays named cutscenes. A cutscene runs for its length (its clip's length when none is given),
/// sending each event's message to its target on the way; a looping cutscene starts again at its end.
/// The cutscene objects, camera pivot and cutscene camera belong to this manager.
/// </summary>
public class CutsceneManager : SingletonMonoBehaviour<CutsceneManager>
{
    [Serializable]
    public class CutsceneEvent
    {
        /// <summary>
        /// Seconds from the cutscene's start, on the same clock as m_Time. Events are taken in
        /// array order and the cursor stops at the first one not yet due, so the array must be
        /// sorted by this value; an event listed after a later-timed one waits for it.
        /// </summary>
        public float m_Time;
        /// <summary>
        /// Resolved with Type.GetType, so a type outside the calling assembly and mscorlib needs
        /// its assembly-qualified name.
        /// </summary>
        [Tooltip("Type name of the component that receives the message")]
        public string m_Target;
        /// <summary>
        /// Sent with SendMessage to the found component's GameObject; a missing method is ignored.
        /// </summary>
        public string m_Method;
        public bool m_HasParameter;
        /// <summary>
        /// Passed as a float only when m_HasParameter is set.
        /// </summary>
        public float m_Parameter;
    }

    [Serializable]
    public class Cutscene
    {
        public string m_Name;
        /// <summary>
        /// Zero or less takes the length of the animation clip with the cutscene's name; with no
        /// such clip the cutscene ends on its first update.
        /// </summary>
        public float m_Length;
        public bool m_Loop;
        public CutsceneEvent[] m_Events = new CutsceneEvent[0];
    }

    [SerializeField]
    private Cutscene[] m_Cutscenes = new Cutscene[0];
    [SerializeField]
    private Transform m_ObjectsRoot;
    [SerializeField]
    private Transform m_CameraPivot;
    [SerializeField]
    private Camera m_CutsceneCamera;
    [SerializeField]
    private Animation m_Animation;

    private Cutscene m_Current;
    /// <summary>
    /// Seconds played of the current cutscene; reset on play and on each loop, frozen while paused.
    /// </summary>
    private float m_Time;
    private float m_Length;
    /// <summary>
    /// Index of the next event not yet sent.
    /// </summary>
    private int m_NextEvent;
    private bool m_Paused;
    /// <summary>
    /// Stored as set; the getter does not read the camera back.
    /// </summary>
    private Vector2 m_CameraCenter;

    public string CurrentCutscene
    {
        get { return m_Current != null ? m_Current.m_Name : string.Empty; }
    }

    public bool IsPlaying
    {
        // Stays true while paused.
        get { return m_Current != null; }
    }

    public Transform CameraPivot
    {
        get { return m_CameraPivot; }
    }

    public Camera CutsceneCamera
    {
        get { return m_CutsceneCamera; }
    }

    public bool CutsceneCameraGameObject
    {
        get { return m_CutsceneCamera.gameObject.activeSelf; }
        set { m_CutsceneCamera.gameObject.SetActive(value); }
    }

    /// <summary>
    /// Where the cutscene camera centres on the screen, as an offset of the camera from its pivot.
    /// </summary>
    public Vector2 CameraCenterFlocalPosition
    {
        get { return m_CameraCenter; }
        set
        {
            m_CameraCenter = value;
            Vector3 lLocal = m_CutsceneCamera.transform.localPosition;
            m_CutsceneCamera.transform.localPosition = new Vector3(value.x, value.y, lLocal.z);
        }
    }

    /// <summary>
    /// Starting the cutscene already playing only restarts it when pRestart is set. With
    /// pUseCutsceneCamera the cutscene camera renders it.
    /// </summary>
    public void PlayCutscene(string pName, bool pUseCutsceneCamera = true, bool pRestart = false)
    {
        if (m_Current != null && m_Current.m_Name == pName && !pRestart)
        {
            return;
        }

        Cutscene lCutscene = Find(pName);
        if (lCutscene == null)
        {
            Debug.LogWarning("[CutsceneManager] No cutscene named " + pName);
            return;
        }

        // Stops the old clip, so a restart of the same name plays from its beginning.
        StopCutscene();
        m_Current = lCutscene;
        m_Time = 0.0f;
        m_NextEvent = 0;
        m_Paused = false;
        m_Length = lCutscene.m_Length;

        // Example: m_Length 0 and a 4 s clip of this name give m_Length 4.
        if (m_Animation != null && m_Animation.GetClip(pName) != null)
        {
            m_Animation.Play(pName);
            if (m_Length <= 0.0f)
            {
                m_Length = m_Animation[pName].length;
            }
        }

        if (pUseCutsceneCamera && m_CutsceneCamera != null)
        {
            m_CutsceneCamera.gameObject.SetActive(true);
        }
    }

    public void StopCutscene()
    {
        if (m_Current == null)
        {
            return;
        }

        if (m_Animation != null)
        {
            m_Animation.Stop();
        }
        m_Current = null;
        m_Paused = false;
    }

    public void PauseCutscene()
    {
        m_Paused = true;
        // The animation state is indexed by the cutscene's name; a cutscene without such a clip
        // only stops its clock.
        if (m_Current != null && m_Animation != null && m_Animation[m_Current.m_Name] != null)
        {
            m_Animation[m_Current.m_Name].speed = 0.0f;
        }
    }

    public void ResumeCutscene()
    {
        m_Paused = false;
        if (m_Current != null && m_Animation != null && m_Animation[m_Current.m_Name] != null)
        {
            // Speed goes to 1, not back to any earlier value.
            m_Animation[m_Current.m_Name].speed = 1.0f;
        }
    }

    public void SetObjectsPosition(Vector3 pPosition)
    {
        if (m_ObjectsRoot != null)
        {
            m_ObjectsRoot.position = pPosition;
        }
    }

    private Cutscene Find(string pName)
    {
        for (int i = 0; i < m_Cutscenes.Length; ++i)
        {
            if (m_Cutscenes[i].m_Name == pName)
            {
                return m_Cutscenes[i];
            }
        }
        return null;
    }

    private void Update()
    {
        if (m_Current == null || m_Paused)
        {
            return;
        }

        // Scaled frame time, so Time.timeScale slows or stops the cutscene.
        m_Time += Time.deltaTime;
        Cutscene lCutscene = m_Current;

        // Events may start another cutscene; the rest of this one's events are then dropped.
        while (m_Current == lCutscene && m_NextEvent < lCutscene.m_Events.Length && lCutscene.m_Events[m_NextEvent].m_Time <= m_Time)
        {
            SendEvent(lCutscene.m_Events[m_NextEvent++]);
        }

        if (m_Current == lCutscene && m_Time >= m_Length)
        {
            if (lCutscene.m_Loop)
            {
                // Overshoot past the end is dropped: with length 2 and m_Time 2.03 the next pass
                // starts at 0.
                m_Time = 0.0f;
                m_NextEvent = 0;
                if (m_Animation != null && m_Animation.GetClip(lCutscene.m_Name) != null)
                {
                    m_Animation.Play(lCutscene.m_Name);
                }
            }
            else
            {
                // Cleared first, so an event sent below can start any cutscene, this one included,
                // without it being cleared afterwards.
                m_Current = null;
                // Events timed at or past the end are still sent once the cutscene is over.
                for (int i = m_NextEvent; i < lCutscene.m_Events.Length; ++i)
                {
                    SendEvent(lCutscene.m_Events[i]);
                }
            }
        }
    }

    private void SendEvent(CutsceneEvent pEvent)
    {
        Type lType = Type.GetType(pEvent.m_Target);
        // Only the one component FindObjectOfType returns receives the message.
        Component lTarget = lType != null ? FindObjectOfType(lType) as Component : null;
        if (lTarget == null)
        {
            Debug.LogWarning("[CutsceneManager] No " + pEvent.m_Target + " for event " + pEvent.m_Method);
            return;
        }

        if (pEvent.m_HasParameter)
        {
            lTarget.SendMessage(pEvent.m_Method, pEvent.m_Parameter, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            lTarget.SendMessage(pEvent.m_Method, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/*
 * Drives one Animation component by clip name. Instant and CrossFade plays drop any waiting clips,
 * and the queued kinds store the name while something plays. Update then starts the oldest stored
 * name with Play once the Animation stops. Until an Animation is set, every method does nothing or
 * returns false or zero.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a character's clips on its Animation: instantly, cross-faded, or queued after what is
/// playing. Queued clips wait in a list and start when the current clip finishes.
/// </summary>
public class AnimationManager : MonoBehaviour
{
    public enum ePLayType
    {
        Instant,
        CrossFade,
        Queue,
        CrossFadeQueue,
    }

    public Animation m_Animation;
    public float m_CrossFadeTime = 0.2f;

    /// <summary>
    /// Names wait here in arrival order, and Update starts one of them per frame only while the
    /// Animation is idle.
    /// </summary>
    private List<string> m_Queue = new List<string>();

    /// <summary>
    /// Takes the Animation to drive; null keeps the one already set, or looks for one below this
    /// object.
    /// </summary>
    public void PreLoadAnimation(Animation pAnimation)
    {
        if (pAnimation != null)
        {
            m_Animation = pAnimation;
        }
        else if (m_Animation == null)
        {
            m_Animation = GetComponentInChildren<Animation>();
        }
    }

    public void PlayAnimationInstant(string pName)
    {
        PlayAnimation(ePLayType.Instant, pName);
    }

    public void PlayAnimationQueued(string pName)
    {
        PlayAnimation(ePLayType.Queue, pName);
    }

    public void PlayAnimation(string pName, bool pCrossFade)
    {
        PlayAnimation(pCrossFade ? ePLayType.CrossFade : ePLayType.Instant, pName);
    }

    public void PlayAnimation(ePLayType pType, string pName)
    {
        if (m_Animation == null)
        {
            return;
        }

        switch (pType)
        {
            case ePLayType.Instant:
                // Clearing the queue keeps clips queued earlier from starting after this one ends.
                m_Queue.Clear();
                m_Animation.Stop();
                m_Animation.Play(pName);
                break;
            case ePLayType.CrossFade:
                m_Queue.Clear();
                m_Animation.CrossFade(pName, m_CrossFadeTime);
                break;
            case ePLayType.Queue:
            case ePLayType.CrossFadeQueue:
                // When nothing is playing, the clip starts now: Queue becomes Instant and
                // CrossFadeQueue becomes CrossFade. That recursive call also clears any names
                // still waiting.
                if (m_Animation.isPlaying)
                {
                    m_Queue.Add(pName);
                }
                else
                {
                    PlayAnimation(pType == ePLayType.Queue ? ePLayType.Instant : ePLayType.CrossFade, pName);
                }
                break;
        }
    }

    public void ClearQueue()
    {
        m_Queue.Clear();
    }

    public void Stop()
    {
        m_Queue.Clear();
        if (m_Animation != null)
        {
            m_Animation.Stop();
        }
    }

    public bool IsPlaying(string pName)
    {
        return m_Animation != null && m_Animation.IsPlaying(pName);
    }

    public float GetAnimationLength(string pName)
    {
        // A clip name unknown to the Animation gives zero rather than an error.
        if (m_Animation == null || m_Animation[pName] == null)
        {
            return 0.0f;
        }
        return m_Animation[pName].length;
    }

    private void Update()
    {
        // For example, if the queue holds "Run" and "Jump" while "Idle" plays, the first Update
        // after Idle ends plays Run, and Jump waits until Run ends.
        if (m_Queue.Count > 0 && m_Animation != null && !m_Animation.isPlaying)
        {
            string lNext = m_Queue[0];
            m_Queue.RemoveAt(0);
            m_Animation.Play(lNext);
        }
    }
}

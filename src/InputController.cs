using System;
using UnityEngine;

/// <summary>
/// Reads the first touch (or the left mouse button, or the arrow keys) once per frame and reports
/// what happened in that frame: touch down, held, up, a tap, or a swipe in one of four directions.
/// A touch makes at most one swipe; a touch released without swiping is a tap.
/// </summary>
public class InputController
{
    [Flags]
    public enum State
    {
        None = 0,
        TouchDown = 1 << 0,
        TouchHeld = 1 << 1,
        TouchUp = 1 << 2,
        Tap = 1 << 3,
        SwipeLeft = 1 << 4,
        SwipeRight = 1 << 5,
        SwipeUp = 1 << 6,
        SwipeDown = 1 << 7,
    }

    /// <summary>
    /// Screen position of the last release.
    /// </summary>
    public Vector3 m_TapPosition;

    /// <summary>
    /// Movement, as a fraction of the screen height, that turns a touch into a swipe.
    /// </summary>
    public float m_SwipeThreshold = 0.05f;

    private State m_Active = State.None;
    private int m_Frame = -1;
    private bool m_Touching;
    private bool m_SwipeDone;
    private Vector3 m_StartPosition;

    public bool WasActivated(State pState)
    {
        Refresh();
        return (m_Active & pState) != 0;
    }

    /// <summary>
    /// Forgets the touch in progress and whatever this frame has reported.
    /// </summary>
    public void Reset()
    {
        m_Active = State.None;
        m_Touching = false;
        m_SwipeDone = false;
        m_Frame = Time.frameCount;
    }

    public void Refresh()
    {
        if (m_Frame == Time.frameCount)
        {
            return;
        }
        m_Frame = Time.frameCount;
        m_Active = State.None;

        bool lDown = false;
        bool lHeld = false;
        bool lUp = false;
        Vector3 lPosition = Vector3.zero;
        Vector2 lDelta = Vector2.zero;

        if (Input.touchCount > 0)
        {
            Touch lTouch = Input.GetTouch(0);
            lPosition = lTouch.position;
            lDelta = lTouch.deltaPosition;
            switch (lTouch.phase)
            {
                case TouchPhase.Began:
                    lDown = true;
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    lHeld = true;
                    break;
                default:
                    lUp = true;
                    break;
            }
        }
        else
        {
            lPosition = Input.mousePosition;
            lDown = Input.GetMouseButtonDown(0);
            lHeld = !lDown && Input.GetMouseButton(0);
            lUp = Input.GetMouseButtonUp(0);
        }

        if (lDown)
        {
            m_Touching = true;
            m_SwipeDone = false;
            m_StartPosition = lPosition;
            m_Active |= State.TouchDown;
        }

        if (lHeld)
        {
            m_Active |= State.TouchHeld;
        }

        if ((lHeld || lUp) && !m_SwipeDone)
        {
            // Without a recorded start (the touch began before a Reset) the touch's own last movement is used.
            Vector2 lMove = m_Touching ? (Vector2)(lPosition - m_StartPosition) : lDelta;
            if (lMove.magnitude >= Mathf.Max(10.0f, Screen.height * m_SwipeThreshold))
            {
                m_SwipeDone = true;
                if (Mathf.Abs(lMove.x) > Mathf.Abs(lMove.y))
                {
                    m_Active |= lMove.x < 0 ? State.SwipeLeft : State.SwipeRight;
                }
                else
                {
                    m_Active |= lMove.y < 0 ? State.SwipeDown : State.SwipeUp;
                }
            }
        }

        if (lUp)
        {
            m_Active |= State.TouchUp;
            m_TapPosition = lPosition;
            if (!m_SwipeDone)
            {
                m_Active |= State.Tap;
            }
            m_Touching = false;
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow)) m_Active |= State.SwipeLeft;
        if (Input.GetKeyDown(KeyCode.RightArrow)) m_Active |= State.SwipeRight;
        if (Input.GetKeyDown(KeyCode.UpArrow)) m_Active |= State.SwipeUp;
        if (Input.GetKeyDown(KeyCode.DownArrow)) m_Active |= State.SwipeDown;
    }
}

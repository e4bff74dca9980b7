/*
 * Lazily looks up Unity's current Android activity through the player class and caches it in a
 * static field for later Java calls.
 */
using System;
using UnityEngine;


public class AndroidUtil
{
    private static AndroidJavaObject m_Activity;
    public static AndroidJavaObject Activity
    {
        get
        {
            // A failed lookup is only logged, so the property returns null and tries again on the
            // next access.
            if (m_Activity == null)
            {
                try
                {
                    AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    m_Activity = player.GetStatic<AndroidJavaObject>("currentActivity");
                }
                catch(Exception exception)
                {
                    Debug.LogError(exception.Message);
                }
            }
            return m_Activity;
        }
    }
}

using System;
using UnityEngine;
using Random = UnityEngine.Random;
using EvneDor.Store.Core;

/// <summary>
/// Shop screen with a lazily found static instance of T. Only the first instance to wake becomes
/// the singleton.
/// </summary>
public class ShopBaseSingleton<T> : ShopBase where T : class
{
	// Actual singleton instance
	private static T m_Instance;
	// Exposed instance in order to initialise it
	public static T Instance
	{
		get
		{
			// If there is no created instance, try to find one.
			if (m_Instance == null)
			{
				T[] lResults = UI.Instance.transform.parent.GetComponentsInChildren<T>(true);
				// This assumes at least one T exists under the UI root's parent, including
				// inactive objects.
				m_Instance = lResults[0];
			}

			return m_Instance;
		}
	}

    // Object cached references. Keep the syntax consistent
    protected GameObject m_GameObject;
    protected Transform m_Transform;

    public override void Awake()
    {
        base.Awake();

		// A second instance logs a warning and skips caching, so it does not replace the first.
		if (m_Instance != null && this as T != m_Instance)
		{
			Debug.LogWarning(string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name));
			return;
		}

		// Cache the component used as singleton
		m_Instance = this as T;
		// Helper properties
		m_Transform = base.transform;
		m_GameObject = base.gameObject;

        // Don't destroy when loading a new scene if we're the top level object
        if (m_Transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
	}
}

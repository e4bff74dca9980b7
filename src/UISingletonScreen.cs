using UnityEngine;

/// <summary>
/// Screen with a static instance of T; before the screen wakes, Instance finds it in the scene,
/// inactive included. T is only required to be a class so that a screen may register under a base
/// type (LanguagePopup under UIScreen).
/// </summary>
public class UISingletonScreen<T> : UIScreen where T : class
{
	private static T m_Instance;

	public static T Instance
	{
		get
		{
			// Compared as a Unity object, so a destroyed screen is looked up again.
			if (m_Instance as Object == null)
			{
				m_Instance = Generic.FindSceneObject(typeof(UISingletonScreen<T>)) as T;
			}
			return m_Instance;
		}
	}

	public override void Awake()
	{
		base.Awake();
		if (m_Instance as Object != null && this as T != m_Instance)
		{
			Debug.LogWarning(string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name));
			return;
		}
		m_Instance = this as T;
	}
}

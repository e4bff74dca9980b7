using UnityEngine;

/// <summary>
/// Item screen with a static instance of T, found as UISingletonScreen finds its screen.
/// </summary>
public class UISingletonItemScreen<T> : ItemScreen where T : class
{
	private static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance as Object == null)
			{
				m_Instance = Generic.FindSceneObject(typeof(UISingletonItemScreen<T>)) as T;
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

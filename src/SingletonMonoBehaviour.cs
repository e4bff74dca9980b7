using UnityEngine;

/// <summary>
/// Scene singleton: the first instance to wake is kept; before that, Instance finds the scene's
/// object of type T, inactive ones included.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_Instance;

	protected GameObject m_GameObject;

	protected Transform m_Transform;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so it is looked up again.
			if (m_Instance == null)
			{
				m_Instance = Generic.FindSceneObject(typeof(T)) as T;
			}
			return m_Instance;
		}
	}

	public virtual void Awake()
	{
		if (m_Instance != null && this as T != m_Instance)
		{
			Debug.LogWarning(string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name));
			return;
		}
		m_Instance = this as T;
		m_Transform = base.transform;
		m_GameObject = base.gameObject;

		// Only a top-level object can survive a scene load.
		if (m_Transform.parent == null)
		{
			DontDestroyOnLoad(m_GameObject);
		}
	}
}

/*
 * Gives a panel component a static Instance. Instance is set in Awake, or found lazily by asking
 * UI for the panel named after T and taking the component of that name from it. Awake keeps the
 * first instance, warns on later ones, and keeps the object across scene loads. Show and Hide
 * toggle the GameObject cached in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SingletonUIPanel<T> : MonoBehaviour where T : class
{
	private static T m_Instance;

	protected GameObject m_GameObject;

	protected Transform m_Transform;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// T's class name serves as both panel name and component name. If the lookup
				// fails, the result stays null and is retried on the next access.
				UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(typeof(T).Name);
				if (panel != null)
				{
					m_Instance = panel.GetComponent(typeof(T).Name) as T;
				}
			}
			return m_Instance;
		}
	}

	public virtual void Awake()
	{
		// A duplicate only logs a warning and returns, leaving the stored instance unchanged.
		if (m_Instance != null && this as T != m_Instance)
		{
			Debug.LogWarning(string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name));
			return;
		}
		m_Instance = this as T;
		m_Transform = base.transform;
		m_GameObject = base.gameObject;
		Object.DontDestroyOnLoad(base.gameObject);
	}

	public void Show()
	{
		m_GameObject.SetActive(value: true);
	}

	public void Hide()
	{
		m_GameObject.SetActive(value: false);
	}
}

using System;
using ResourceMan;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Marks a track object in a layer and shows its model: the model prefab (which must carry the
/// expected model component) is taken from the layer's theme context and copied under the view.
/// </summary>
public class TrackObjectLayerView : MonoBehaviour
{
	/// <summary>
	/// Holds the copy of a model built for the view.
	/// </summary>
	public class Visualiser
	{
		private Transform m_Root;
		private GameObject m_Built;

		public Visualiser(Transform pRoot)
		{
			m_Root = pRoot;
		}

		/// <summary>
		/// pSourceToLocal maps the source's world position into the view's space.
		/// </summary>
		public void BuildGameObject(GameObject pSource, Matrix4x4 pSourceToLocal)
		{
			Clear();
			m_Built = (GameObject)Object.Instantiate(pSource, m_Root);
			m_Built.name = pSource.name;
			m_Built.transform.localPosition = pSourceToLocal.MultiplyPoint3x4(pSource.transform.position);
			m_Built.SetActive(true);
		}

		public void Clear()
		{
			if (m_Built != null)
			{
				Object.Destroy(m_Built);
				m_Built = null;
			}
		}
	}

	public TrackLayer parent;

	[ResManAsset("Prefabs/Models", ".prefab")]
	public string modelPath;

	protected Visualiser visualiser;

	private bool m_Built;

	public virtual Type GetExpectedModelType()
	{
		return typeof(Transform);
	}

	public virtual Type GetExpectedCollisionType()
	{
		return typeof(Collider);
	}

	protected virtual string GetTrackObjectTypeName()
	{
		return "Object";
	}

	/// <summary>
	/// Null when there is no layer, no model or the model lacks the expected component.
	/// </summary>
	public GameObject GetGameObjectForVisualisation()
	{
		if (parent == null || string.IsNullOrEmpty(modelPath))
		{
			return null;
		}
		GameObject lModel = ResMan.Instance.LoadObjectWithContext<GameObject>(parent.themeContext, modelPath);
		if (lModel != null && lModel.GetComponent(GetExpectedModelType()) == null)
		{
			Debug.LogError(string.Format("{0} model {1} has no {2}", GetTrackObjectTypeName(), modelPath, GetExpectedModelType().Name), gameObject);
			return null;
		}
		return lModel;
	}

	public virtual void BuildVisualisation()
	{
		GameObject lModel = GetGameObjectForVisualisation();
		if (lModel != null)
		{
			visualiser.BuildGameObject(lModel, lModel.transform.worldToLocalMatrix);
		}
	}

	protected virtual void Awake()
	{
		visualiser = new Visualiser(transform);
		if (parent == null)
		{
			parent = GetComponentInParent<TrackLayer>();
		}
	}

	protected virtual void OnDestroy()
	{
		visualiser.Clear();
	}

	protected virtual void OnDrawGizmos()
	{
		if (!TrackSystemHelper.hideTrackGizmos)
		{
			Gizmos.DrawWireCube(transform.position, Vector3.one);
		}
	}

	protected virtual void OnDrawGizmosSelected()
	{
		if (!TrackSystemHelper.hideTrackGizmos)
		{
			Gizmos.DrawWireCube(transform.position, Vector3.one * 1.5f);
		}
	}

	/// <summary>
	/// The model is built on the first update, once the view sits in its layer.
	/// </summary>
	public virtual void Update()
	{
		if (!m_Built)
		{
			m_Built = true;
			BuildVisualisation();
		}
	}
}

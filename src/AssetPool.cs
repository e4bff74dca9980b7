using System.Collections;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// Instances of one asset (by path in a theme context, or a given template), made ahead of use up to
/// targetInstanceCount. Free instances are inactive under the pool's root; an instance returned while
/// the pool holds more than its target is destroyed.
/// </summary>
public class AssetPool
{
	public int targetInstanceCount;
	public bool autoGrow;

	public Context themeContext { get; private set; }
	public string path { get; private set; }

	private Transform m_Root;
	private GameObject m_Template;
	private List<AssetToken> m_All = new List<AssetToken>();
	private Stack<AssetToken> m_Free = new Stack<AssetToken>();

	public AssetPool(Context pThemeContext, string pPath, Transform pRoot)
	{
		themeContext = pThemeContext;
		path = pPath;
		m_Root = pRoot;
	}

	public AssetPool(GameObject pTemplate, int pTargetInstanceCount, Transform pRoot, bool pAutoGrow)
	{
		m_Template = pTemplate;
		path = pTemplate.name;
		targetInstanceCount = pTargetInstanceCount;
		m_Root = pRoot;
		autoGrow = pAutoGrow;
	}

	public IEnumerator UpdateInstances(TrackAssetPoolGroup.UpdateType pUpdateType, YieldTimer pYieldTimer)
	{
		while (m_All.Count < targetInstanceCount)
		{
			if (!CreateInstance())
			{
				yield break;
			}
			if (pYieldTimer.ShouldYield())
			{
				yield return null;
			}
		}
		if (pUpdateType == TrackAssetPoolGroup.UpdateType.AddAndTrim)
		{
			while (m_All.Count > targetInstanceCount && m_Free.Count > 0)
			{
				AssetToken lToken = m_Free.Pop();
				m_All.Remove(lToken);
				Object.Destroy(lToken.assetGameObject);
			}
		}
	}

	public void UpdateInstanceCountImmediately()
	{
		while (m_All.Count < targetInstanceCount && CreateInstance())
		{
		}
	}

	/// <summary>
	/// Wakes each instance once, far out of sight, so its first use costs nothing extra.
	/// </summary>
	public IEnumerator WarmInstances(Vector3 pPosition, bool pForce, YieldTimer pYieldTimer)
	{
		AssetToken[] lFree = m_Free.ToArray();
		for (int i = 0; i < lFree.Length; ++i)
		{
			if (lFree[i].warmed && !pForce)
			{
				continue;
			}
			lFree[i].assetTransform.position = pPosition;
			lFree[i].assetGameObject.SetActive(true);
			lFree[i].assetGameObject.SetActive(false);
			lFree[i].warmed = true;
			if (pYieldTimer.ShouldYield())
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// An empty pool only grows when autoGrow is set; otherwise the take fails.
	/// </summary>
	public bool TryTake(out AssetToken pToken)
	{
		if (m_Free.Count == 0 && !(autoGrow && CreateInstance()))
		{
			Debug.LogError(string.Format("[AssetPool] Pool exhausted: {0} in {1} ({2} instances)", path, themeContext, m_All.Count));
			pToken = null;
			return false;
		}
		pToken = m_Free.Pop();
		return true;
	}

	/// <summary>
	/// Null when the pool is exhausted.
	/// </summary>
	public AssetToken Take()
	{
		AssetToken lToken;
		TryTake(out lToken);
		return lToken;
	}

	public void Return(AssetToken pToken)
	{
		pToken.assetGameObject.SetActive(false);
		if (m_All.Count > targetInstanceCount)
		{
			m_All.Remove(pToken);
			Object.Destroy(pToken.assetGameObject);
			return;
		}
		pToken.assetTransform.parent = m_Root;
		m_Free.Push(pToken);
	}

	private bool CreateInstance()
	{
		if (m_Template == null)
		{
			m_Template = ResMan.Instance.LoadObjectWithContext<GameObject>(themeContext, path);
			if (m_Template == null)
			{
				Debug.LogError(string.Format("[AssetPool] No asset {0} in theme context {1}", path, themeContext));
				return false;
			}
		}
		GameObject lInstance = (GameObject)Object.Instantiate(m_Template, m_Root);
		lInstance.name = m_Template.name;
		lInstance.SetActive(false);
		AssetToken lToken = new AssetToken(this, lInstance);
		m_All.Add(lToken);
		m_Free.Push(lToken);
		return true;
	}
}

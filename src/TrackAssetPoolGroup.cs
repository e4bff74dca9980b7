using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// The asset pools of one theme context.
/// </summary>
public class TrackAssetPoolGroup
{
	/// <summary>
	/// Add only makes missing instances; AddAndTrim also destroys free instances above the target.
	/// </summary>
	public enum UpdateType
	{
		Add,
		AddAndTrim,
	}

	private Dictionary<string, AssetPool> m_Pools = new Dictionary<string, AssetPool>();
	private Transform m_Root;

	public Context themeContext { get; private set; }

	public TrackAssetPoolGroup(Context pThemeContext, Transform pParent)
	{
		themeContext = pThemeContext;
		m_Root = new GameObject("Pools " + pThemeContext).transform;
		m_Root.parent = pParent;
	}

	public IEnumerable<AssetPool> pools
	{
		get { return m_Pools.Values; }
	}

	public AssetPool GetOrAddPool(string pPath)
	{
		AssetPool lPool;
		if (!m_Pools.TryGetValue(pPath, out lPool))
		{
			lPool = new AssetPool(themeContext, pPath, m_Root);
			m_Pools.Add(pPath, lPool);
		}
		return lPool;
	}

	public AssetPool FindPool(string pPath)
	{
		AssetPool lPool;
		m_Pools.TryGetValue(pPath, out lPool);
		return lPool;
	}
}

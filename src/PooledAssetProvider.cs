/*
 * Each Context maps to one TrackAssetPoolGroup, created on first request with this component's
 * transform, and pools inside a group are found by path. Callers add pools and set their counts,
 * and ReleaseGroupsExcept zeroes the counts of groups that are not kept. UpdatePoolInstanceCounts
 * then creates or trims instances and InitialisePoolObjects warms them. Both run as coroutines
 * that share a YieldTimer and report progress after each pool. TakeAsset and TryTakeAsset then
 * hand out tokens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// Asset pools grouped by theme context; assets are taken by path and context.
/// </summary>
public class PooledAssetProvider : MonoBehaviour
{
	[Tooltip("Lets an exhausted pool make another instance instead of failing the take")]
	public bool autoGrowPools;

	/// <summary>
	/// Context compares by its ordered theme names, so two separate Context objects with the same
	/// list find the same group.
	/// </summary>
	private Dictionary<Context, TrackAssetPoolGroup> m_Groups = new Dictionary<Context, TrackAssetPoolGroup>();

	public IEnumerable<TrackAssetPoolGroup> groups
	{
		get { return m_Groups.Values; }
	}

	public TrackAssetPoolGroup CreatePoolGroupsForContext(Context pThemeContext)
	{
		TrackAssetPoolGroup lGroup;
		if (!m_Groups.TryGetValue(pThemeContext, out lGroup))
		{
			lGroup = new TrackAssetPoolGroup(pThemeContext, transform);
			m_Groups.Add(pThemeContext, lGroup);
		}
		return lGroup;
	}

	/// <summary>
	/// The pool is made now, empty; UpdatePoolInstanceCounts fills it to its target.
	/// </summary>
	public AssetPool AddAssetPoolImmediately(Context pThemeContext, string pPath)
	{
		AssetPool lPool = CreatePoolGroupsForContext(pThemeContext).GetOrAddPool(pPath);
		lPool.autoGrow = autoGrowPools;
		return lPool;
	}

	public bool TryTakeAsset(string pPath, Context pThemeContext, out AssetToken pToken)
	{
		pToken = null;
		TrackAssetPoolGroup lGroup;
		// An empty path or an unknown context fails without creating a group or a pool.
		if (string.IsNullOrEmpty(pPath) || !m_Groups.TryGetValue(pThemeContext, out lGroup))
		{
			return false;
		}
		AssetPool lPool = lGroup.FindPool(pPath);
		return lPool != null && lPool.TryTake(out pToken);
	}

	public bool TakeAsset(string pPath, Context pThemeContext, out AssetToken pToken)
	{
		if (TryTakeAsset(pPath, pThemeContext, out pToken))
		{
			return true;
		}
		Debug.LogError(string.Format("[PooledAssetProvider] Could not take {0} in theme context {1}", pPath, pThemeContext));
		return false;
	}

	/// <summary>
	/// Sets every pool outside the given contexts to no instances, to be trimmed by the next update.
	/// </summary>
	public void ReleaseGroupsExcept(IList<Context> pKeepContexts)
	{
		foreach (TrackAssetPoolGroup lGroup in m_Groups.Values)
		{
			// Groups are never removed here; only their pools' target counts drop, and pools keep
			// their paths.
			if (!pKeepContexts.Contains(lGroup.themeContext))
			{
				foreach (AssetPool lPool in lGroup.pools)
				{
					lPool.targetInstanceCount = 0;
				}
			}
		}
	}

	public IEnumerator UpdatePoolInstanceCounts(TrackAssetPoolGroup.UpdateType pUpdateType, YieldTimer pYieldTimer, Action<float> pOnProgress = null)
	{
		List<AssetPool> lPools = GetAllPools();
		for (int i = 0; i < lPools.Count; ++i)
		{
			IEnumerator lJob = lPools[i].UpdateInstances(pUpdateType, pYieldTimer);
			// The nested job is stepped by hand and each of its values is yielded on, so the
			// caller's coroutine sees the same waits the pool asks for.
			while (lJob.MoveNext())
			{
				yield return lJob.Current;
			}
			if (pOnProgress != null)
			{
				// With three pools the progress reported is about 0.33, 0.67 and 1.0; with no
				// pools it is never reported.
				pOnProgress((i + 1) / (float)lPools.Count);
			}
		}
	}

	public IEnumerator InitialisePoolObjects(Vector3 pPosition, bool pForce, YieldTimer pYieldTimer, Action<float> pOnProgress = null)
	{
		List<AssetPool> lPools = GetAllPools();
		for (int i = 0; i < lPools.Count; ++i)
		{
			IEnumerator lJob = lPools[i].WarmInstances(pPosition, pForce, pYieldTimer);
			while (lJob.MoveNext())
			{
				yield return lJob.Current;
			}
			if (pOnProgress != null)
			{
				pOnProgress((i + 1) / (float)lPools.Count);
			}
		}
	}

	private List<AssetPool> GetAllPools()
	{
		// This is a fresh snapshot, so groups added while a coroutine is running are not picked up
		// by it.
		List<AssetPool> lPools = new List<AssetPool>();
		foreach (TrackAssetPoolGroup lGroup in m_Groups.Values)
		{
			lPools.AddRange(lGroup.pools);
		}
		return lPools;
	}
}

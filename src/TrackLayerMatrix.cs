using System;
using System.Collections;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;
using ValidationUtility;

/// <summary>
/// A loaded TrackLayerMatrixData: its layers by path (those above the decoration level left out),
/// its track pieces registered with the node pools, and how many of each asset the pools need.
/// </summary>
public class TrackLayerMatrix : MonoBehaviour
{
	public TrackLayerMatrixData data { get; private set; }
	public Context themeContext { get; private set; }

	private Dictionary<string, TrackLayerMatrixData.Layer> m_Layers = new Dictionary<string, TrackLayerMatrixData.Layer>();
	private Dictionary<string, int> m_AssetRequirements;

	public Dictionary<string, int> assetRequirements
	{
		get { return m_AssetRequirements; }
	}

	public IEnumerator SetData(Context pMatrixThemeContext, IList<Context> pLoadForThemes, TrackLayerMatrixData pData, Dictionary<string, TrackNodePool> pTrackPool, DecorationLevel pDecorationLevel, YieldTimer pYieldTimer)
	{
		data = pData;
		themeContext = pMatrixThemeContext;
		m_Layers.Clear();
		m_AssetRequirements = null;

		for (int i = 0; i < pData.tracks.Length; ++i)
		{
			TrackLayerMatrixData.Track lTrack = pData.tracks[i];
			if (!pTrackPool.ContainsKey(lTrack.path))
			{
				pTrackPool.Add(lTrack.path, new TrackNodePool(lTrack.path, lTrack.length, lTrack.categories));
			}
		}

		for (int i = 0; i < pData.layers.Length; ++i)
		{
			if (pData.layers[i].decorationLevel <= pDecorationLevel)
			{
				m_Layers[pData.layers[i].path] = pData.layers[i];
			}
			if (pYieldTimer.ShouldYield())
			{
				yield return null;
			}
		}
	}

	public TrackLayerMatrixData.Layer FindLayer(string pPath)
	{
		TrackLayerMatrixData.Layer lLayer;
		m_Layers.TryGetValue(pPath, out lLayer);
		return lLayer;
	}

	public IEnumerable<TrackLayerMatrixData.Layer> GetLayers()
	{
		return m_Layers.Values;
	}

	/// <summary>
	/// Every asset a layer places must be found in the context.
	/// </summary>
	public void ValidateForTheme(Context pThemeContext)
	{
		foreach (TrackLayerMatrixData.Layer lLayer in m_Layers.Values)
		{
			for (int i = 0; i < lLayer.items.Length; ++i)
			{
				if (!HasFileInContext(pThemeContext, lLayer.items[i].asset))
				{
					throw new ValidationException(string.Format("Layer {0} places {1}, which theme context {2} does not have", lLayer.path, lLayer.items[i].asset, pThemeContext), gameObject);
				}
			}
		}
	}

	public bool AreAssetRequirementsBuilt()
	{
		return m_AssetRequirements != null;
	}

	/// <summary>
	/// Each asset needs its largest count in one layer times the pieces that can be live at once: the
	/// object range over the shortest piece, plus a piece reaching past each end of the range.
	/// </summary>
	public IEnumerator BuildPoolRequirements(DecorationLevel pDecorationLevel, float pMaxViewableDistance, float pMaxObjectDistance, float pSampleStepSize, YieldTimer pYieldTimer, Action<float> pOnProgress = null)
	{
		Dictionary<string, int> lRequirements = new Dictionary<string, int>();
		int lLiveNodes = Mathf.CeilToInt(pMaxObjectDistance / pSampleStepSize) + 2;
		int lDone = 0;
		foreach (TrackLayerMatrixData.Layer lLayer in m_Layers.Values)
		{
			Dictionary<string, int> lCounts = new Dictionary<string, int>();
			for (int i = 0; i < lLayer.items.Length; ++i)
			{
				int lCount;
				lCounts.TryGetValue(lLayer.items[i].asset, out lCount);
				lCounts[lLayer.items[i].asset] = lCount + 1;
			}
			foreach (KeyValuePair<string, int> lPair in lCounts)
			{
				int lNeeded;
				lRequirements.TryGetValue(lPair.Key, out lNeeded);
				lRequirements[lPair.Key] = Mathf.Max(lNeeded, lPair.Value * lLiveNodes);
			}

			++lDone;
			if (pOnProgress != null)
			{
				pOnProgress(lDone / (float)m_Layers.Count);
			}
			if (pYieldTimer.ShouldYield())
			{
				yield return null;
			}
		}
		m_AssetRequirements = lRequirements;
	}

	private static bool HasFileInContext(Context pContext, string pPath)
	{
		for (int i = 0; i < pContext.count; ++i)
		{
			if (ResMan.Instance.HasFile(pContext[i], pPath))
			{
				return true;
			}
		}
		return false;
	}
}

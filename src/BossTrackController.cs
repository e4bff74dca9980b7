using System;
using System.Collections;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// The boss battle's track, laid from this object's position. It keeps m_TrackNodesAhead pieces
/// placed ahead of the runner's piece and m_TrackNodesBehind behind it; each new piece comes from
/// NextTrackPieceNeeded (usually the boss taking from the queue), none when that gives null.
/// </summary>
public class BossTrackController : MonoBehaviour, ITrackController
{
	public int m_TrackNodesBehind = 4;
	public int m_TrackNodesAhead = 3;
	public TrackBuilderData m_BuilderData = new TrackBuilderData();
	public float m_AssetRange = 200.0f;

	public Func<BossTrackController, TrackQueueItem> NextTrackPieceNeeded;

	private TrackQueue m_Queue = new TrackQueue();
	private ThemedLayerMatrices m_LayerMatrices;
	private PooledAssetProvider m_LayerAssetPools;
	private TrackBuilder m_Builder;
	private Context m_ThemeContext;
	private CoinStreamController m_CoinStreamController;

	public TrackQueue queue
	{
		get { return m_Queue; }
	}

	/// <summary>
	/// Loads the boss theme's layer matrices and fills the layer pools.
	/// </summary>
	public IEnumerator Build(Context pThemeContext, CoinStreamController pCoinStreamController, DecorationLevel pDecorationLevel, YieldTimer pYieldTimer, Action<float> pOnProgress)
	{
		m_ThemeContext = pThemeContext;
		m_CoinStreamController = pCoinStreamController;

		m_LayerMatrices = new GameObject("Layer Matrices").AddComponent<ThemedLayerMatrices>();
		m_LayerMatrices.transform.parent = transform;
		m_LayerMatrices.Initialise(pDecorationLevel, m_BuilderData.laneItemMatrixPath, m_BuilderData.boostMatrixPath, m_BuilderData.baseMeshMatrixPath, m_BuilderData.decorationMatrixPath);

		m_LayerAssetPools = new GameObject("Layer Asset Pools").AddComponent<PooledAssetProvider>();
		m_LayerAssetPools.transform.parent = transform;

		m_Builder = new TrackBuilder(transform, m_BuilderData, m_LayerMatrices, m_LayerAssetPools, typeof(GameTrackLayer));

		IEnumerator lJob = m_LayerMatrices.LoadLayerMatricesForThemes(new Context[] { pThemeContext }, m_Builder.trackPools, pYieldTimer, lProgress => Report(pOnProgress, 0.4f * lProgress));
		while (lJob.MoveNext())
		{
			yield return lJob.Current;
		}

		float lShortest = m_Builder.GetShortestTrackLength();
		lJob = m_LayerMatrices.BuildPoolRequirements(m_AssetRange, lShortest * (m_TrackNodesAhead + m_TrackNodesBehind + 1), lShortest, pYieldTimer);
		while (lJob.MoveNext())
		{
			yield return lJob.Current;
		}

		foreach (TrackLayerMatrix lMatrix in m_LayerMatrices.GetAllMatricesWithContext(pThemeContext))
		{
			foreach (KeyValuePair<string, int> lRequirement in lMatrix.assetRequirements)
			{
				AssetPool lPool = m_LayerAssetPools.AddAssetPoolImmediately(pThemeContext, lRequirement.Key);
				lPool.targetInstanceCount += lRequirement.Value;
			}
		}
		lJob = m_LayerAssetPools.UpdatePoolInstanceCounts(TrackAssetPoolGroup.UpdateType.Add, pYieldTimer, lProgress => Report(pOnProgress, 0.4f + 0.6f * lProgress));
		while (lJob.MoveNext())
		{
			yield return lJob.Current;
		}
		Report(pOnProgress, 1.0f);
	}

	public TrackQueueItem GetNextFromQueue()
	{
		return m_Queue.PopFront();
	}

	/// <summary>
	/// Where the next piece would start: the end of the last piece, or this object when none is placed.
	/// </summary>
	public Vector3 GetEndTrackPosition()
	{
		return m_Builder != null ? m_Builder.endPosition : transform.position;
	}

	public void AddNodesAhead()
	{
		if (m_Builder.current != null)
		{
			m_Builder.UpdateCurrentNode(SingletonMonoBehaviour<MiderelController>.Instance.GetMiderelCollisionFront().z);
		}
		while (m_Builder.current == null || m_Builder.FindLayersAhead() < m_TrackNodesAhead)
		{
			TrackQueueItem lItem = NextTrackPieceNeeded != null ? NextTrackPieceNeeded(this) : GetNextFromQueue();
			if (lItem == null)
			{
				break;
			}
			if (lItem.themeContext == null)
			{
				lItem.themeContext = m_ThemeContext;
			}
			if (lItem.approxLength <= 0.0f && m_Builder.trackPools.ContainsKey(lItem.trackPrefabPath))
			{
				lItem.approxLength = m_Builder.trackPools[lItem.trackPrefabPath].length;
			}
			if (m_Builder.PlaceNode(lItem) == null)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Clears the queue and the placed track; the next piece starts at this object again.
	/// </summary>
	public void Reset()
	{
		m_Queue.Clear();
		if (m_Builder != null)
		{
			m_Builder.CullAll();
		}
		if (m_CoinStreamController != null)
		{
			m_CoinStreamController.ReturnAllCoinStreams();
		}
	}

	public void ResetLaneItems()
	{
		m_Builder.ResetLaneItems();
	}

	public void Update()
	{
		if (m_Builder == null)
		{
			return;
		}
		AddNodesAhead();
		while (m_Builder.FindLayersBehind() > m_TrackNodesBehind)
		{
			m_Builder.CullFirst();
		}
	}

	private static void Report(Action<float> pOnProgress, float pProgress)
	{
		if (pOnProgress != null)
		{
			pOnProgress(pProgress);
		}
	}
}

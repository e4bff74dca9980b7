using System;
using System.Collections;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// The endless track: a stack of states queues track pieces, the builder places them ahead of the
/// runner and culls them behind, and the speed curve gives the runner's target speed over the run.
/// </summary>
public class EndlessTrackController : MonoBehaviour, ITrackController
{
	private EndlessTrackControllerData m_Data;
	private EndlessStateStack m_StateStack = new EndlessStateStack();
	private ThemedLayerMatrices m_LayerMatrices;
	private PooledAssetProvider m_LayerAssetPools;
	private TrackQueue m_TrackQueue = new TrackQueue();
	private DecorationLevel m_DecorationLevel;
	private float m_RunTime;
	private TrackNode m_LastCurrentNode;

	public TrackBuilder builder { get; private set; }
	public EndlessThemePackage themePackage { get; private set; }

	public EndlessState endlessState { get; private set; }
	public ThemeSelectState themeSelectState { get; private set; }
	public ThemeLoadState themeLoadState { get; private set; }
	public BossExitState bossExitState { get; private set; }

	public TrackQueue trackQueue
	{
		get { return m_TrackQueue; }
	}

	public int trackQueueCount
	{
		get { return m_TrackQueue.count; }
	}

	public TrackNode currentNode
	{
		get { return builder != null ? builder.current : null; }
	}

	public static EndlessTrackController Create(EndlessTrackControllerData pData)
	{
		GameObject lObject = new GameObject("EndlessTrackController");
		EndlessTrackController lController = lObject.AddComponent<EndlessTrackController>();
		lController.m_Data = pData;
		lController.endlessState = lObject.AddComponent<EndlessState>();
		lController.themeSelectState = lObject.AddComponent<ThemeSelectState>();
		lController.themeLoadState = lObject.AddComponent<ThemeLoadState>();
		lController.bossExitState = lObject.AddComponent<BossExitState>();
		return lController;
	}

	public TrackQueueItem GetTrackQueueItem(int pIndex)
	{
		return m_TrackQueue[pIndex];
	}

	/// <summary>
	/// Loads the layer matrices of the start theme (and the transition) and works out what the
	/// pools will need; the pools themselves are filled by UpdatePoolsForTheme.
	/// </summary>
	public IEnumerator Build(EndlessThemePackage pThemePackage, EndlessThemeDescriptor pStartTheme, DecorationLevel pDecorationLevel, YieldTimer pYieldTimer, Action<float> pOnProgress)
	{
		themePackage = pThemePackage;
		m_DecorationLevel = pDecorationLevel;

		TrackBuilderData lBuilderData = m_Data.builderData;
		m_LayerMatrices = new GameObject("Layer Matrices").AddComponent<ThemedLayerMatrices>();
		m_LayerMatrices.transform.parent = transform;
		m_LayerMatrices.Initialise(pDecorationLevel, lBuilderData.laneItemMatrixPath, lBuilderData.boostMatrixPath, lBuilderData.baseMeshMatrixPath, lBuilderData.decorationMatrixPath);

		m_LayerAssetPools = new GameObject("Layer Asset Pools").AddComponent<PooledAssetProvider>();
		m_LayerAssetPools.transform.parent = transform;
		m_LayerAssetPools.autoGrowPools = m_Data.debugAutoGrowAssetPools;

		builder = new TrackBuilder(transform, lBuilderData, m_LayerMatrices, m_LayerAssetPools, typeof(GameTrackLayer));

		endlessState.Initialise(this, m_StateStack, m_Data.endlessStateData);
		themeSelectState.Initialise(this, m_StateStack, m_Data.themeTransitionStateData);
		themeLoadState.Initialise(this, m_StateStack, m_Data.themeLoadStateData);
		bossExitState.Initialise(this, m_StateStack, m_Data.bossExitStateData);

		IEnumerator lJob = m_LayerMatrices.LoadLayerMatricesForThemes(GetThemeContexts(pStartTheme), builder.trackPools, pYieldTimer, pOnProgress);
		while (lJob.MoveNext())
		{
			yield return lJob.Current;
		}
		if (pOnProgress != null)
		{
			pOnProgress(1.0f);
		}
	}

	/// <summary>
	/// Sizes and fills the pools of the theme's contexts. Unless only adding, pools of other
	/// contexts are emptied as their instances come back.
	/// </summary>
	public IEnumerator UpdatePoolsForTheme(EndlessThemeDescriptor pTheme, bool pAddOnly, YieldTimer pYieldTimer, Action<float> pOnProgress = null)
	{
		float lShortest = builder.GetShortestTrackLength();
		IEnumerator lJob = m_LayerMatrices.BuildPoolRequirements(m_Data.assetRangeAhead + m_Data.assetRangeBehind, m_Data.objectRangeAhead + m_Data.objectRangeBehind, lShortest, pYieldTimer, lProgress =>
		{
			if (pOnProgress != null)
			{
				pOnProgress(0.2f * lProgress);
			}
		});
		while (lJob.MoveNext())
		{
			yield return lJob.Current;
		}

		List<Context> lContexts = GetThemeContexts(pTheme);
		if (!pAddOnly)
		{
			m_LayerAssetPools.ReleaseGroupsExcept(lContexts);
		}
		for (int i = 0; i < lContexts.Count; ++i)
		{
			// A node carries a layer of each kind at once, so the kinds' needs add up.
			Dictionary<string, int> lNeeds = new Dictionary<string, int>();
			foreach (TrackLayerMatrix lMatrix in m_LayerMatrices.GetAllMatricesWithContext(lContexts[i]))
			{
				foreach (KeyValuePair<string, int> lRequirement in lMatrix.assetRequirements)
				{
					int lNeed;
					lNeeds.TryGetValue(lRequirement.Key, out lNeed);
					lNeeds[lRequirement.Key] = lNeed + lRequirement.Value;
				}
			}
			foreach (KeyValuePair<string, int> lNeed in lNeeds)
			{
				AssetPool lPool = m_LayerAssetPools.AddAssetPoolImmediately(lContexts[i], lNeed.Key);
				lPool.targetInstanceCount = Mathf.Max(lPool.targetInstanceCount, GetPoolSize(lNeed.Key, lNeed.Value));
			}
		}

		lJob = m_LayerAssetPools.UpdatePoolInstanceCounts(pAddOnly ? TrackAssetPoolGroup.UpdateType.Add : TrackAssetPoolGroup.UpdateType.AddAndTrim, pYieldTimer, lProgress =>
		{
			if (pOnProgress != null)
			{
				pOnProgress(0.2f + 0.8f * lProgress);
			}
		});
		while (lJob.MoveNext())
		{
			yield return lJob.Current;
		}
		if (pOnProgress != null)
		{
			pOnProgress(1.0f);
		}
	}

	public IEnumerator LoadLayerMatricesForTheme(EndlessThemeDescriptor pTheme, YieldTimer pYieldTimer)
	{
		return m_LayerMatrices.LoadLayerMatricesForThemes(GetThemeContexts(pTheme), builder.trackPools, pYieldTimer);
	}

	public IEnumerator UnloadLayerMatricesForTheme(EndlessThemeDescriptor pTheme, YieldTimer pYieldTimer)
	{
		return m_LayerMatrices.UnloadLayerMatricesForThemes(GetThemeContexts(pTheme), pYieldTimer);
	}

	/// <summary>
	/// Queues pieces matching the criteria, each carrying the node data, until pMinLength is reached
	/// (at least one) or pMaxTracks are queued (a negative maximum means no limit). pTrackIndex counts
	/// the pieces queued; the queued length is returned.
	/// </summary>
	public float EnqueueTrack(ref int pTrackIndex, EndlessTrackNodeData pNodeData, EndlessTrackCriteriaData pCriteria, float pMinLength = 0.0f, int pMaxTracks = 1)
	{
		if (pNodeData == null)
		{
			pNodeData = new EndlessTrackNodeData { themeDescriptor = endlessState.currentTheme };
		}
		Context lContext = pNodeData.themeDescriptor.GetThemeContext(themePackage);

		float lLength = 0.0f;
		int lCount = 0;
		while ((pMaxTracks < 0 || lCount < pMaxTracks) && (lCount == 0 || lLength < pMinLength))
		{
			TrackQueueItem lItem = QueueConstructor.Construct(m_LayerMatrices, lContext, pCriteria);
			if (lItem == null)
			{
				break;
			}
			lItem.userData = pNodeData;
			m_TrackQueue.PushBack(lItem);
			lLength += lItem.approxLength;
			++lCount;
			++pTrackIndex;
		}
		return lLength;
	}

	public void ClearQueue()
	{
		m_TrackQueue.Clear();
	}

	public void CullAllActiveTracks()
	{
		builder.CullAll();
		m_LastCurrentNode = null;
	}

	public void DequeueAllTracks()
	{
		while (m_TrackQueue.count > 0)
		{
			builder.PlaceNode(m_TrackQueue.PopFront());
		}
	}

	/// <summary>
	/// Empties the state stack, the queue and the placed track.
	/// </summary>
	public void Reset()
	{
		m_StateStack.ClearStates();
		ClearQueue();
		CullAllActiveTracks();
		m_RunTime = 0.0f;
	}

	public void StartRunTime(float pRunTime)
	{
		m_RunTime = pRunTime;
	}

	public float GetMiderelTargetVelocity()
	{
		return m_Data.timeSpeedCurve.EvaluateSpeed(m_RunTime);
	}

	/// <summary>
	/// Finds the node and the fraction through it at a distance of the run. The distance is
	/// measured from the runner, so it is found only while that part of the track is placed.
	/// </summary>
	public bool FindDistanceInTrack(float pDistance, eDistanceType pDistanceType, out TrackNode pNode, out float pInterp)
	{
		pNode = currentNode;
		pInterp = 0.0f;
		if (pNode == null)
		{
			return false;
		}
		MiderelController lRunner = SingletonMonoBehaviour<MiderelController>.Instance;
		float lScale = pNode.GetApproxLength(pDistanceType) / pNode.GetApproxLength();
		float lTravel = pNode.GetApproximateLengthFromTravelInTrack(pNode.GetApproximateTravelInTrack(lRunner.GetMiderelCollisionFront()));
		float lLengthIntoNode = lTravel * lScale + (pDistance - lRunner.DistanceUnscaled);

		while (pNode != null && lLengthIntoNode < 0.0f)
		{
			pNode = pNode.previous;
			if (pNode != null)
			{
				lLengthIntoNode += pNode.GetApproxLength(pDistanceType);
			}
		}
		while (pNode != null && lLengthIntoNode >= pNode.GetApproxLength(pDistanceType))
		{
			lLengthIntoNode -= pNode.GetApproxLength(pDistanceType);
			pNode = pNode.GetAnyChildNode();
		}
		if (pNode == null)
		{
			return false;
		}
		pInterp = lLengthIntoNode / pNode.GetApproxLength(pDistanceType);
		return true;
	}

	/// <summary>
	/// Hides the lane items from pRangeBehind before to pRangeAhead after the point pOffset ahead of
	/// the runner.
	/// </summary>
	public void DestroyLaneItems(float pRangeAhead, float pRangeBehind, float pOffset, TrackNodeLayerMgr.DestroyType pDestroyType, TrackLayer.RangeType pRangeType)
	{
		float lCentre = SingletonMonoBehaviour<MiderelController>.Instance.GetMiderelCollisionFront().z + pOffset;
		builder.DestroyLaneItems(lCentre - pRangeBehind, lCentre + pRangeAhead, pDestroyType, pRangeType);
	}

	public void ResetLaneItems()
	{
		builder.ResetLaneItems();
	}

	private List<Context> GetThemeContexts(EndlessThemeDescriptor pTheme)
	{
		List<Context> lContexts = new List<Context>();
		lContexts.Add(pTheme.GetThemeContext(themePackage));
		// Every sub-theme of the theme: a sub-theme change keeps the theme's pools
		EndlessSubTheme[] lSubThemes = pTheme.isTransition ? new EndlessSubTheme[0] : pTheme.GetTheme(themePackage).subThemes;
		for (int i = 0; i < lSubThemes.Length; ++i)
		{
			foreach (Context lContext in new Context[] { lSubThemes[i].themeContext, lSubThemes[i].themeContextAlt })
			{
				if (lContext.count > 0 && !lContexts.Contains(lContext))
				{
					lContexts.Add(lContext);
				}
			}
		}
		if (!lContexts.Contains(themePackage.transition.themeContext))
		{
			lContexts.Add(themePackage.transition.themeContext);
		}
		return lContexts;
	}

	private int GetPoolSize(string pAssetPath, int pRequirement)
	{
		float lSize = pRequirement * m_Data.assetPoolMultiplier * m_Data.assetRequirementOversampling;
		for (int i = 0; i < m_Data.AssetPoolLimits.Length; ++i)
		{
			if (m_Data.AssetPoolLimits[i].EnableLimit && m_Data.AssetPoolLimits[i].AssetName == pAssetPath)
			{
				lSize *= m_Data.AssetPoolLimits[i].Multiplier;
			}
		}
		return Mathf.CeilToInt(lSize);
	}

	private void Update()
	{
		if (builder == null)
		{
			return;
		}
		if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Endless)
		{
			m_RunTime += Time.deltaTime;
		}

		m_StateStack.UpdateStates();

		float lFrontZ = SingletonMonoBehaviour<MiderelController>.Instance.GetMiderelCollisionFront().z;
		builder.UpdateCurrentNode(lFrontZ);
		builder.CullEndingBefore(lFrontZ - m_Data.objectRangeBehind);
		while (m_TrackQueue.count > 0 && builder.endPosition.z - lFrontZ < m_Data.objectRangeAhead)
		{
			builder.PlaceNode(m_TrackQueue.PopFront());
		}

		// A node's effect starts once the runner is on it, not while it only lies ahead.
		if (currentNode != m_LastCurrentNode && currentNode != null && currentNode.transform.position.z <= lFrontZ)
		{
			m_LastCurrentNode = currentNode;
			EndlessTrackNodeData lNodeData = currentNode.GetEndlessUserData();
			if (lNodeData != null && !string.IsNullOrEmpty(lNodeData.renderTransitionEffectName))
			{
				SingletonMonoBehaviour<EffectsManager>.Instance.DoEffect(lNodeData.renderTransitionEffectName);
			}
		}
	}
}

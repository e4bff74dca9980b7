using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places queue items as nodes, each one starting where the one before it ends, keeps track of the
/// node the runner is on and culls nodes left behind. Nodes come from the track node pools and
/// their layers' objects from the layer asset pools.
/// </summary>
public class TrackBuilder
{
	private Transform m_Root;
	private TrackBuilderData m_Data;
	private ThemedLayerMatrices m_Matrices;
	private Type m_LayerType;
	private Dictionary<string, TrackNodePool> m_TrackPools = new Dictionary<string, TrackNodePool>();

	public List<TrackNode> activeTracks = new List<TrackNode>();

	public TrackNode current { get; private set; }
	public PooledAssetProvider layerAssetPools { get; private set; }

	public TrackBuilder(Transform pRoot, TrackBuilderData pData, ThemedLayerMatrices pMatrices, PooledAssetProvider pLayerAssetPools, Type pLayerType)
	{
		m_Root = pRoot;
		m_Data = pData;
		m_Matrices = pMatrices;
		layerAssetPools = pLayerAssetPools;
		m_LayerType = pLayerType;
	}

	public Dictionary<string, TrackNodePool> trackPools
	{
		get { return m_TrackPools; }
	}

	public TrackNode lastNode
	{
		get { return activeTracks.Count > 0 ? activeTracks[activeTracks.Count - 1] : null; }
	}

	/// <summary>
	/// The end of the last node, or the root when nothing is placed.
	/// </summary>
	public Vector3 endPosition
	{
		get { return lastNode != null ? lastNode.endPosition : m_Root.position; }
	}

	/// <summary>
	/// The shortest track piece known to the pools (0 when none is).
	/// </summary>
	public float GetShortestTrackLength()
	{
		float lShortest = 0.0f;
		foreach (TrackNodePool lPool in m_TrackPools.Values)
		{
			if (lShortest <= 0.0f || lPool.length < lShortest)
			{
				lShortest = lPool.length;
			}
		}
		return lShortest;
	}

	public TrackNode PlaceNode(TrackQueueItem pItem)
	{
		TrackNodePool lPool;
		if (!m_TrackPools.TryGetValue(pItem.trackPrefabPath, out lPool))
		{
			Debug.LogError("[TrackBuilder] No track piece " + pItem.trackPrefabPath);
			return null;
		}

		Vector3 lPosition = endPosition + new Vector3(pItem.trackOffset.x, pItem.trackOffset.y, 0.0f);
		TrackNode lNode = lPool.Take(m_Root, m_LayerType);
		lNode.transform.position = lPosition;
		lNode.transform.rotation = Quaternion.identity;
		lNode.userData = pItem.userData;
		lNode.themeContext = pItem.themeContext;

		BuildLayer(lNode, ThemedLayerMatrices.MatrixLayer.Laneitems, pItem.laneitem, pItem.themeContext);
		BuildLayer(lNode, ThemedLayerMatrices.MatrixLayer.Boost, pItem.boost, pItem.themeContext);
		BuildLayer(lNode, ThemedLayerMatrices.MatrixLayer.BaseMeshes, pItem.baseMesh, pItem.themeContext);
		BuildLayer(lNode, ThemedLayerMatrices.MatrixLayer.Decorations, pItem.decoration, pItem.themeContext);

		TrackNode lPrevious = lastNode;
		lNode.previous = lPrevious;
		lNode.next = null;
		if (lPrevious != null)
		{
			lPrevious.next = lNode;
		}
		activeTracks.Add(lNode);
		if (current == null)
		{
			current = lNode;
		}
		return lNode;
	}

	public void SetCurrentNode(TrackNode pNode)
	{
		current = pNode;
	}

	/// <summary>
	/// The node holding the z value and how far through it the value is (below 0 before the first
	/// node, above 1 past the last). False when no node is placed.
	/// </summary>
	public bool FindClosestNodeFast(float pZ, out TrackNode pNode, out float pInterp)
	{
		pNode = null;
		pInterp = 0.0f;
		for (int i = 0; i < activeTracks.Count; ++i)
		{
			pNode = activeTracks[i];
			if (pZ < pNode.endPosition.z)
			{
				break;
			}
		}
		if (pNode == null)
		{
			return false;
		}
		pInterp = (pZ - pNode.transform.position.z) / pNode.GetApproxLength();
		return true;
	}

	public void UpdateCurrentNode(float pZ)
	{
		TrackNode lNode;
		float lInterp;
		if (FindClosestNodeFast(pZ, out lNode, out lInterp))
		{
			current = lNode;
		}
	}

	/// <summary>
	/// Nodes placed after the current one.
	/// </summary>
	public int FindLayersAhead()
	{
		return current == null ? 0 : activeTracks.Count - 1 - activeTracks.IndexOf(current);
	}

	public int FindLayersBehind()
	{
		return current == null ? 0 : activeTracks.IndexOf(current);
	}

	public void CullBefore(TrackNode pNode)
	{
		while (activeTracks.Count > 0 && activeTracks[0] != pNode)
		{
			Cull(activeTracks[0]);
		}
	}

	/// <summary>
	/// Culls the nodes before the current one that end before the z value.
	/// </summary>
	public void CullEndingBefore(float pZ)
	{
		while (activeTracks.Count > 0 && activeTracks[0] != current && activeTracks[0].endPosition.z < pZ)
		{
			Cull(activeTracks[0]);
		}
	}

	public void CullFirst()
	{
		Cull(activeTracks[0]);
	}

	public void CullAll()
	{
		while (activeTracks.Count > 0)
		{
			Cull(activeTracks[0]);
		}
	}

	public void DestroyLaneItems(float pMinZ, float pMaxZ, TrackNodeLayerMgr.DestroyType pDestroyType, TrackLayer.RangeType pRangeType)
	{
		for (int i = 0; i < activeTracks.Count; ++i)
		{
			activeTracks[i].layers.DestroyLaneItems(pMinZ, pMaxZ, pDestroyType, pRangeType);
		}
	}

	public void ResetLaneItems()
	{
		for (int i = 0; i < activeTracks.Count; ++i)
		{
			activeTracks[i].layers.ResetLaneItems();
		}
	}

	public IEnumerator InitialisePoolObjects(Vector3 pPosition, bool pForce, YieldTimer pYieldTimer, Action<float> pOnProgress = null)
	{
		return layerAssetPools.InitialisePoolObjects(pPosition, pForce, pYieldTimer, pOnProgress);
	}

	private void BuildLayer(TrackNode pNode, ThemedLayerMatrices.MatrixLayer pLayer, string pLayerPath, ResourceMan.Context pThemeContext)
	{
		TrackLayer lTrackLayer = pNode.layers.GetLayer(pLayer);
		lTrackLayer.Release();
		if (string.IsNullOrEmpty(pLayerPath))
		{
			return;
		}
		TrackLayerMatrix lMatrix = m_Matrices.GetMatrixWithContext(pThemeContext, pLayer);
		TrackLayerMatrixData.Layer lLayer = lMatrix != null ? lMatrix.FindLayer(pLayerPath) : null;
		if (lLayer == null)
		{
			Debug.LogError(string.Format("[TrackBuilder] No {0} layer {1} in theme context {2}", pLayer, pLayerPath, pThemeContext));
			return;
		}
		lTrackLayer.Build(lLayer, pThemeContext, layerAssetPools, m_Data.laneWidth);
	}

	private void Cull(TrackNode pNode)
	{
		activeTracks.Remove(pNode);
		if (pNode.next != null)
		{
			pNode.next.previous = null;
		}
		if (pNode.previous != null)
		{
			pNode.previous.next = null;
		}
		pNode.next = null;
		pNode.previous = null;
		if (current == pNode)
		{
			current = activeTracks.Count > 0 ? activeTracks[0] : null;
		}
		pNode.layers.ReleaseAll();
		pNode.pool.Return(pNode);
	}
}

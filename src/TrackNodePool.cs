/*
 * Keeps inactive nodes of one track piece on a stack: Take reuses the last one returned or builds
 * one with a DynamicTrack of the piece's length, then parents and activates it, and Return
 * deactivates a node and stacks it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reusable nodes of one track piece; a node is made when none is free.
/// </summary>
public class TrackNodePool
{
	public string path { get; private set; }
	public float length { get; private set; }
	public TrackCategory categories { get; private set; }

	private Stack<TrackNode> m_Free = new Stack<TrackNode>();

	public TrackNodePool(string pPath, float pLength, TrackCategory pCategories)
	{
		path = pPath;
		length = pLength;
		categories = pCategories;
	}

	public TrackNode Take(Transform pParent, Type pLayerType)
	{
		TrackNode lNode = null;
		// Entries equal to null, such as destroyed nodes, are dropped until a live one is found.
		while (lNode == null && m_Free.Count > 0)
		{
			lNode = m_Free.Pop();
		}
		if (lNode == null)
		{
			GameObject lObject = new GameObject(ResourceMan.ResMan.PrettyAssetName(path));
			DynamicTrack lTrack = lObject.AddComponent<DynamicTrack>();
			lTrack.SetLength(length);
			lNode = lObject.AddComponent<TrackNode>();
			lNode.Initialise(this, lTrack, pLayerType);
		}
		lNode.transform.parent = pParent;
		lNode.gameObject.SetActive(true);
		return lNode;
	}

	public void Return(TrackNode pNode)
	{
		pNode.gameObject.SetActive(false);
		m_Free.Push(pNode);
	}
}

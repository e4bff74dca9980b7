using System;
using UnityEngine;

/// <summary>
/// A track piece waiting to be placed: its prefab, the layers on it, the theme context they are
/// taken from and the game's data for the node.
/// </summary>
[Serializable]
public class TrackQueueItem
{
	public string trackPrefabPath;
	public string laneitem;
	public string boost;
	public string baseMesh;
	public string decoration;
	public ResourceMan.Context themeContext;
	public float approxLength;
	/// <summary>
	/// Shifts the piece sideways (x) and up (y) from the end of the piece before it.
	/// </summary>
	public Vector2 trackOffset;
	public float speed;

	[NonSerialized]
	public object userData;
}

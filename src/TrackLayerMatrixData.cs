using System;
using UnityEngine;
using ValidationUtility;

/// <summary>
/// One theme's data for one kind of layer: the track pieces (with lengths) and the layers that fit
/// them, each layer listing the objects it places (asset, lane 0..2, height, distance along the piece).
/// </summary>
public class TrackLayerMatrixData : ScriptableObject, IValidatable
{
	[Serializable]
	public class Track
	{
		public string path;
		public float length;
		public TrackCategory categories;
	}

	[Serializable]
	public class Item
	{
		public string asset;
		public int lane = 1;
		public float y;
		public float z;
	}

	[Serializable]
	public class Layer
	{
		public string path;
		public LayerCategory categories;
		/// <summary>
		/// Track paths the layer fits; empty fits every track.
		/// </summary>
		public string[] tracks = new string[0];
		public DecorationLevel decorationLevel;
		/// <summary>
		/// A theme identifier whose context the layer's objects come from instead of the node's.
		/// </summary>
		public string visualisation;
		public Item[] items = new Item[0];

		public bool FitsTrack(string pTrackPath)
		{
			return tracks.Length == 0 || Array.IndexOf(tracks, pTrackPath) >= 0;
		}
	}

	public Track[] tracks = new Track[0];
	public Layer[] layers = new Layer[0];

	public void RunValidation()
	{
		for (int i = 0; i < tracks.Length; ++i)
		{
			if (string.IsNullOrEmpty(tracks[i].path) || tracks[i].length <= 0.0f)
			{
				throw new ValidationException("Track " + i + " of " + name + " needs a path and a length", (GameObject)null);
			}
		}
		for (int i = 0; i < layers.Length; ++i)
		{
			for (int j = 0; j < layers[i].items.Length; ++j)
			{
				if (string.IsNullOrEmpty(layers[i].items[j].asset))
				{
					throw new ValidationException("Layer " + layers[i].path + " of " + name + " has an item without an asset", (GameObject)null);
				}
			}
		}
	}
}

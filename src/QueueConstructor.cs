/*
 * Construct keeps the lane item matrix's tracks whose category bits include every required bit and
 * none of the excluded bits, and whose path contains the optional text. It shuffles them, then for
 * each one builds a TrackQueueItem whose four layer paths come from PickLayer. PickLayer chooses
 * at random among the layers of one matrix that fit the track and pass the same tests. The first
 * item that has every kind named in layersRequired is returned. Otherwise the result is null, and
 * an error is logged only when errorReporting includes the kind of failure.
 */
using System;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// Makes a queue item from track criteria: a track piece of the lane item matrix whose categories
/// and path match, with a matching layer of each kind that fits it. Pieces are tried in random order
/// until every required layer kind is found.
/// </summary>
public static class QueueConstructor
{
	[Flags]
	public enum LayerType
	{
		None = 0,
		LaneItems = 1 << 0,
		Boost = 1 << 1,
		BaseMeshes = 1 << 2,
		Decorations = 1 << 3,
	}

	[Flags]
	public enum ErrorReport
	{
		None = 0,
		MissingTrack = 1 << 0,
		MissingLayer = 1 << 1,
		/// <summary>
		/// This sets both bits, so it logs whichever failure occurs.
		/// </summary>
		Any = MissingTrack | MissingLayer,
	}

	public static TrackQueueItem Construct(ThemedLayerMatrices pMatrices, Context pThemeContext, EndlessTrackCriteriaData pCriteria)
	{
		TrackLayerMatrix lLaneItems = pMatrices.GetMatrixWithContext(pThemeContext, ThemedLayerMatrices.MatrixLayer.Laneitems);
		List<TrackLayerMatrixData.Track> lTracks = new List<TrackLayerMatrixData.Track>();
		// A missing lane item matrix leaves the list empty, which is reported as MissingTrack.
		if (lLaneItems != null)
		{
			foreach (TrackLayerMatrixData.Track lTrack in lLaneItems.data.tracks)
			{
				if (Matches((int)lTrack.categories, (int)pCriteria.trackCatsRequire, (int)pCriteria.trackCatsExclude) && PathContains(lTrack.path, pCriteria.trackPathContains))
				{
					lTracks.Add(lTrack);
				}
			}
		}
		// The shuffle draws from UnityEngine.Random, so the same seed gives the same order of
		// attempts.
		Random_Shuffle.Shuffle(lTracks);

		bool lTrackFound = false;
		for (int i = 0; i < lTracks.Count; ++i)
		{
			string lPath = lTracks[i].path;
			lTrackFound = true;
			TrackQueueItem lItem = new TrackQueueItem();
			lItem.trackPrefabPath = lPath;
			lItem.approxLength = lTracks[i].length;
			lItem.themeContext = pThemeContext;
			lItem.laneitem = PickLayer(pMatrices, pThemeContext, ThemedLayerMatrices.MatrixLayer.Laneitems, lPath, pCriteria.laneItemPathContains, pCriteria.laneItemsRequire, pCriteria.laneItemsExclude);
			// Boost and decoration layers get no path filter, because a null filter passes every
			// path.
			lItem.boost = PickLayer(pMatrices, pThemeContext, ThemedLayerMatrices.MatrixLayer.Boost, lPath, null, pCriteria.boostLayerRequire, pCriteria.boostLayerExclude);
			lItem.baseMesh = PickLayer(pMatrices, pThemeContext, ThemedLayerMatrices.MatrixLayer.BaseMeshes, lPath, pCriteria.baseMeshPathContains, pCriteria.baseMeshesRequire, pCriteria.baseMeshesExclude);
			lItem.decoration = PickLayer(pMatrices, pThemeContext, ThemedLayerMatrices.MatrixLayer.Decorations, lPath, null, pCriteria.decorationsRequire, pCriteria.decorationsExclude);

			// Layer kinds that are not required may still be null in the returned item.
			if (HasRequiredLayers(lItem, pCriteria.layersRequired))
			{
				return lItem;
			}
		}

		// This is true once any track has passed the filter, so MissingLayer means tracks existed
		// but none had every required layer.
		ErrorReport lError = lTrackFound ? ErrorReport.MissingLayer : ErrorReport.MissingTrack;
		if ((pCriteria.errorReporting & lError) != 0)
		{
			Debug.LogError(string.Format("[QueueConstructor] {0} for criteria (tracks {1}, lane items {2}) in theme context {3}", lError, pCriteria.trackCatsRequire, pCriteria.laneItemsRequire, pThemeContext));
		}
		return null;
	}

	private static string PickLayer(ThemedLayerMatrices pMatrices, Context pThemeContext, ThemedLayerMatrices.MatrixLayer pLayer, string pTrackPath, string pPathContains, LayerCategory pRequire, LayerCategory pExclude)
	{
		TrackLayerMatrix lMatrix = pMatrices.GetMatrixWithContext(pThemeContext, pLayer);
		if (lMatrix == null)
		{
			return null;
		}
		List<string> lCandidates = new List<string>();
		foreach (TrackLayerMatrixData.Layer lLayer in lMatrix.GetLayers())
		{
			if (lLayer.FitsTrack(pTrackPath) && Matches((int)lLayer.categories, (int)pRequire, (int)pExclude) && PathContains(lLayer.path, pPathContains))
			{
				lCandidates.Add(lLayer.path);
			}
		}
		// The choice is uniform among the fitting layers; the result is null when none fits.
		return lCandidates.Count > 0 ? lCandidates[UnityEngine.Random.Range(0, lCandidates.Count)] : null;
	}

	private static bool HasRequiredLayers(TrackQueueItem pItem, LayerType pRequired)
	{
		return (!Requires(pRequired, LayerType.LaneItems) || pItem.laneitem != null)
			&& (!Requires(pRequired, LayerType.Boost) || pItem.boost != null)
			&& (!Requires(pRequired, LayerType.BaseMeshes) || pItem.baseMesh != null)
			&& (!Requires(pRequired, LayerType.Decorations) || pItem.decoration != null);
	}

	private static bool Requires(LayerType pRequired, LayerType pType)
	{
		return (pRequired & pType) != 0;
	}

	private static bool Matches(int pCategories, int pRequire, int pExclude)
	{
		// For example, categories 0110 with require 0010 and exclude 1000 pass: 0110 & 0010 equals
		// 0010, and 0110 & 1000 is 0. A require of 0 lets any categories through.
		return (pCategories & pRequire) == pRequire && (pCategories & pExclude) == 0;
	}

	private static bool PathContains(string pPath, string pContains)
	{
		// A null or empty filter matches every path; otherwise string.Contains does a
		// case-sensitive ordinal match.
		return string.IsNullOrEmpty(pContains) || pPath.Contains(pContains);
	}
}

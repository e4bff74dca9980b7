/*
 * Records the asset names a loaded bundle lists in its index, then serves those assets by path by
 * loading each one from the bundle's folder when it is asked for. CreateAndInitialise puts the
 * component on a new GameObject. LoadAssetsFromBundle then fills the name set over several frames
 * and moves the state from NotLoaded through Loading to Loaded. LoadAsset refuses any request
 * until the state is Loaded and the path is in the set. UnloadBundleAssets drops the state to
 * NotLoaded first and then empties the set in batches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

namespace BrivaRo.FFBundleManager.Modules.AssetSeparatorModule
{
	/// <summary>
	/// Keeps one theme's assets after they were taken out of its bundle, so the bundle itself can be
	/// unloaded. Assets are served only while the database is Loaded.
	/// </summary>
	public class DatabasePlayerView : MonoBehaviour
	{
		public enum eBundleAssetState
		{
			NotLoaded,
			Loading,
			Loaded,
		}

		private string m_ThemeName;
		private bool m_UseCache;
		private string m_Folder;
		private HashSet<string> m_Assets = new HashSet<string>();

		public eBundleAssetState BundleAssetState { get; private set; }

		public static DatabasePlayerView CreateAndInitialise(string pThemeName, bool pUseCache)
		{
			DatabasePlayerView lView = new GameObject("Asset Database " + pThemeName).AddComponent<DatabasePlayerView>();
			lView.m_ThemeName = pThemeName;
			lView.m_UseCache = pUseCache;
			return lView;
		}

		/// <summary>
		/// The bundle must be loaded. A concurrency of 0 or less takes every asset in one frame.
		/// </summary>
		public IEnumerator LoadAssetsFromBundle(string pBundleName, int pQueue, int pConcurrentLoads, Action<float> pOnProgress)
		{
			BundleAssetState = eBundleAssetState.Loading;
			string lError;
			LoadedAssetBundle lBundle = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetLoadedAssetBundle(pBundleName, out lError);
			if (lBundle == null)
			{
				Debug.LogError(string.Format("[Database] Theme {0} could not load its bundle assets: {1}", m_ThemeName, lError));
				BundleAssetState = eBundleAssetState.NotLoaded;
				yield break;
			}

			string[] lNames = lBundle.GetAllAssetNames();
			m_Folder = lBundle.folder;
			// Clearing first makes a second load replace the names of an earlier one rather than
			// merge with them.
			m_Assets.Clear();
			for (int i = 0; i < lNames.Length; ++i)
			{
				m_Assets.Add(lNames[i]);
				if (pOnProgress != null)
				{
					// Progress is the share of names recorded so far: with 4 names it reports
					// 0.25, 0.5, 0.75 and then 1.
					pOnProgress((i + 1) / (float)lNames.Length);
				}
				// With a concurrency of 3 and 7 names, the loop yields after the 3rd and the 6th
				// name, so it spans three frames; the 7th name ends it without a yield.
				if (pConcurrentLoads > 0 && (i + 1) % pConcurrentLoads == 0)
				{
					yield return null;
				}
			}
			BundleAssetState = eBundleAssetState.Loaded;
		}

		public IEnumerator UnloadBundleAssets(int pMaxResourcesUnloadPerFrame)
		{
			// The names are copied because the set changes inside the loop; the state drops first
			// so LoadAsset refuses requests while the removal is still spread over frames.
			List<string> lAssets = new List<string>(m_Assets);
			BundleAssetState = eBundleAssetState.NotLoaded;
			for (int i = 0; i < lAssets.Count; ++i)
			{
				m_Assets.Remove(lAssets[i]);
				if (pMaxResourcesUnloadPerFrame > 0 && (i + 1) % pMaxResourcesUnloadPerFrame == 0)
				{
					yield return null;
				}
			}
		}

		public UnityEngine.Object LoadAsset(string pPath, Type pType)
		{
			if (BundleAssetState != eBundleAssetState.Loaded || !m_Assets.Contains(pPath))
			{
				Debug.LogError(string.Format("[Database] {0} is not loaded in theme {1}", pPath, m_ThemeName));
				return null;
			}
			return ResMan.LoadResource(m_Folder + pPath, pType);
		}
	}
}

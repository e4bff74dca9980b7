/*
 * Requests only join a list of operations. Update drains that list each frame, respecting queue
 * turns, and LoadBundle turns each named bundle into a LoadedAssetBundle kept by name, or records
 * an error. State queries check the loaded table first, then the pending list, then the manifest,
 * which is read lazily on first need. Each operation calls back when it completes, with a null
 * bundle on failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// Loads asset bundles. The bundles are the folders under Resources/AssetBundles/ named in
	/// AssetBundles/manifest; being on disk they count as downloaded (Cached) until loaded. Loads wait
	/// for their queue: one load a frame in each queue id of 0 or more, all at once in a negative one.
	/// </summary>
	public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
	{
		/// <summary>
		/// Resources path prefix; the manifest is read from AssetBundles/manifest.
		/// </summary>
		public const string kBundlesFolder = "AssetBundles/";

		public enum LoadedState
		{
			NotLoaded,
			Cached,
			Loading,
			Loaded,
		}

		public enum LogMode
		{
			All,
			JustErrors,
		}

		[Serializable]
		public class Manifest
		{
			public string[] bundles = new string[0];
		}

		public ILogHandler logHandler;
		public LogMode logMode = LogMode.All;

		/// <summary>
		/// Both stay null until the manifest asset is found; m_Bundles is filled from its bundles
		/// array.
		/// </summary>
		private TextAsset m_ManifestObject;
		private HashSet<string> m_Bundles;
		private Dictionary<string, LoadedAssetBundle> m_LoadedBundles = new Dictionary<string, LoadedAssetBundle>();
		private Dictionary<string, string> m_DownloadErrors = new Dictionary<string, string>();
		private List<AssetBundleLoadOperation> m_Operations = new List<AssetBundleLoadOperation>();

		public TextAsset AssetBundleManifestObject
		{
			get
			{
				if (m_ManifestObject == null)
				{
					// A missing manifest leaves the field null, so the load is tried again on
					// every access.
					m_ManifestObject = Resources.Load<TextAsset>(kBundlesFolder + "manifest");
					if (m_ManifestObject != null)
					{
						m_Bundles = new HashSet<string>(JsonUtility.FromJson<Manifest>(m_ManifestObject.text).bundles);
					}
				}
				return m_ManifestObject;
			}
		}

		public LoadedState GetLoadedState(string pBundleName)
		{
			// Loaded is tested before the pending list, so a bundle that is loaded and also queued
			// again reports Loaded.
			if (pBundleName != null && m_LoadedBundles.ContainsKey(pBundleName))
			{
				return LoadedState.Loaded;
			}
			if (FindOperation(pBundleName) != null)
			{
				return LoadedState.Loading;
			}
			return IsInManifest(pBundleName) ? LoadedState.Cached : LoadedState.NotLoaded;
		}

		public string GetDownloadError(string pBundleName)
		{
			string lError;
			// Dictionaries reject null keys, so a null name is looked up as the empty string.
			m_DownloadErrors.TryGetValue(pBundleName ?? string.Empty, out lError);
			return lError;
		}

		public float GetLoadingProgress(string pBundleName)
		{
			if (GetLoadedState(pBundleName) == LoadedState.Loaded)
			{
				return 1.0f;
			}
			AssetBundleLoadOperation lOperation = FindOperation(pBundleName);
			return lOperation != null ? lOperation.Progress() : 0.0f;
		}

		public LoadedAssetBundle GetLoadedAssetBundle(string pBundleName, out string pError)
		{
			LoadedAssetBundle lBundle;
			if (m_LoadedBundles.TryGetValue(pBundleName, out lBundle))
			{
				pError = null;
				return lBundle;
			}
			// A recorded load error is preferred over the generic message.
			pError = GetDownloadError(pBundleName) ?? ("Bundle not loaded: " + pBundleName);
			return null;
		}

		public AssetBundleLoadOperation LoadAssetBundle(string pBundleName, int pQueue)
		{
			return Enqueue(new AssetBundleLoadOperation(pBundleName, pQueue, null));
		}

		/// <summary>
		/// A null bundle name loads nothing: the callback only marks the turn of the queue.
		/// </summary>
		public AssetBundleLoadAssetOperation LoadAssetAsync(string pBundleName, string pAssetName, Type pType, int pQueue, Action<AssetBundleLoadedArgs> pOnLoaded)
		{
			// The cast holds because Enqueue returns the operation it was given.
			return (AssetBundleLoadAssetOperation)Enqueue(new AssetBundleLoadAssetOperation(pBundleName, pAssetName, pType, pQueue, pOnLoaded));
		}

		public void UnloadAssetBundle(string pBundleName)
		{
			if (m_LoadedBundles.Remove(pBundleName))
			{
				Log(LogType.Log, "Unloaded bundle " + pBundleName);
			}
		}

		/// <summary>
		/// Loads still waiting in the queue are dropped without calling back.
		/// </summary>
		public void CancelAllInQueue(int pQueue)
		{
			m_Operations.RemoveAll(lOperation => lOperation.queue == pQueue);
		}

		private AssetBundleLoadOperation Enqueue(AssetBundleLoadOperation pOperation)
		{
			m_Operations.Add(pOperation);
			return pOperation;
		}

		private AssetBundleLoadOperation FindOperation(string pBundleName)
		{
			return pBundleName == null ? null : m_Operations.Find(lOperation => lOperation.bundleName == pBundleName);
		}

		private bool IsInManifest(string pBundleName)
		{
			return pBundleName != null && AssetBundleManifestObject != null && m_Bundles.Contains(pBundleName);
		}

		private void Update()
		{
			List<int> lBusyQueues = new List<int>();
			int i = 0;
			// Example: with A and B in queue 0 and C in queue -1, one frame completes A and C and
			// leaves B for the next frame. i is not advanced after RemoveAt because the next
			// operation has shifted into slot i.
			while (i < m_Operations.Count)
			{
				AssetBundleLoadOperation lOperation = m_Operations[i];
				if (lOperation.queue >= 0)
				{
					if (lBusyQueues.Contains(lOperation.queue))
					{
						++i;
						continue;
					}
					lBusyQueues.Add(lOperation.queue);
				}
				// Removed before Complete, so an operation that a callback enqueues is appended at
				// the end and may still run this frame if its queue is free.
				m_Operations.RemoveAt(i);
				lOperation.Complete(lOperation.bundleName != null ? LoadBundle(lOperation.bundleName) : null);
			}
		}

		private LoadedAssetBundle LoadBundle(string pBundleName)
		{
			LoadedAssetBundle lBundle;
			if (m_LoadedBundles.TryGetValue(pBundleName, out lBundle))
			{
				return lBundle;
			}
			// Records the error for GetDownloadError and returns null, so Complete skips
			// OnBundleLoaded and the callback gets a null bundle.
			if (!IsInManifest(pBundleName))
			{
				m_DownloadErrors[pBundleName] = "Bundle not in manifest: " + pBundleName;
				Log(LogType.Error, m_DownloadErrors[pBundleName]);
				return null;
			}
			// A successful load clears any earlier error for that name.
			m_DownloadErrors.Remove(pBundleName);
			lBundle = new LoadedAssetBundle(pBundleName);
			m_LoadedBundles.Add(pBundleName, lBundle);
			Log(LogType.Log, "Loaded bundle " + pBundleName);
			return lBundle;
		}

		private void Log(LogType pType, string pMessage)
		{
			// JustErrors drops everything except errors; with no logHandler, messages go to
			// Unity's console.
			if (logMode == LogMode.JustErrors && pType != LogType.Error)
			{
				return;
			}
			if (logHandler != null)
			{
				logHandler.LogFormat(pType, this, "[AssetBundleManager] {0}", pMessage);
			}
			else if (pType == LogType.Error)
			{
				Debug.LogError("[AssetBundleManager] " + pMessage);
			}
			else
			{
				Debug.Log("[AssetBundleManager] " + pMessage);
			}
		}
	}
}

/*
 * Tracks the bundle status of each theme passed to Initialise and drives its download, bundle
 * load, asset load and unload as coroutines that advance once per frame. Initialise must run
 * first: it builds the name-keyed ThemeState map and registers each theme's index with a fresh
 * ResMan, giving bundled themes a database view and unbundled ones a null adapter. The public load
 * and unload coroutines wrap one LoadThemeJob per theme and hand them to LoadJobs, which steps a
 * bounded number at once and reports combined progress. DownloadThemes fetches uncached bundles
 * one at a time and unloads each afterwards, so it stays only cached.
 */
using Math = System.Math;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

using FFResourceAdapters = BrivaRo.FFResourceAdapters;
using FFBundleManager = BrivaRo.FFBundleManager;

public class ThemeManager : SingletonMonoBehaviour<ThemeManager>
{
	/// <summary>
	/// Per-theme record; a theme counts as bundled only when Initialise created a database view for
	/// it, so themes without a bundle name pass every state check below.
	/// </summary>
	[System.Serializable]
	public class ThemeState
	{
		public ThemeData m_ThemeData;
		public FFBundleManager.Modules.AssetSeparatorModule.DatabasePlayerView m_BundleDatabase = null;

		public bool UsesBundles()
		{
			return m_BundleDatabase != null;
		}
		public bool IsCached()
		{
			// Cached means any loaded state other than NotLoaded, so a bundle that is cached but
			// currently unloaded still counts.
			return !UsesBundles() || SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance
				.GetLoadedState(m_ThemeData.m_AssetBundleFullName) != FFBundleManager.AssetBundleManager.LoadedState.NotLoaded;
		}
		public bool IsBundleLoaded()
		{
			// Stricter than IsCached: the bundle itself must be in the Loaded state, not merely
			// present on disk.
			return !UsesBundles() || SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance
				.GetLoadedState(m_ThemeData.m_AssetBundleFullName) == FFBundleManager.AssetBundleManager.LoadedState.Loaded;
		}
		public bool AreAssetsLoaded()
		{
			// Asset state is read from the database view, separately from the bundle state checked
			// above.
			return !UsesBundles() || m_BundleDatabase.BundleAssetState == FFBundleManager.Modules.AssetSeparatorModule.DatabasePlayerView.eBundleAssetState.Loaded;
		}
	};

	[System.Serializable]
	public struct ThemeData
	{
		public string m_ThemeName;
		/// <summary>
		/// Null when the theme has no entry in the bundle data, which makes the theme unbundled.
		/// </summary>
		public string m_AssetBundleFullName;
	};

	[Tooltip("Editor only. For quickly iterating changes in the editor")]
	[SerializeField] private bool m_DebugDontUseBundleAssets;

	/// <summary>
	/// Queue used by DownloadThemes and by bundle and asset loads that run one at a time.
	/// </summary>
	[SerializeField] private int m_AssetBundleDownloadQueueId = 0;

	/// <summary>
	/// Keyed by theme name; null until Initialise succeeds, so every lookup below requires
	/// Initialise first.
	/// </summary>
	private Dictionary<string, ThemeState> m_ThemeStates;
	/// <summary>
	/// Set by SkipDownload and consumed by the next frame of DownloadThemes.
	/// </summary>
	private bool m_SkipDownloadPending = false;

	private bool DebugSkipAssetBundles
	{
		get { return false; }
	}

	/// <summary>
	/// Both the main and alternate contexts of the descriptor's sub-theme, taken from the active
	/// package's endless package, must be fully available.
	/// </summary>
	public bool IsThemeDescriptorAvailable(EndlessThemeDescriptor lDescriptor)
	{
		ResourceMan.Context lMainContext = lDescriptor.GetSubTheme(SingletonMonoBehaviour<GameController>.Instance.GetActiveThemePackage().endlessThemePackage).themeContext;
		ResourceMan.Context lAltContext = lDescriptor.GetSubTheme(SingletonMonoBehaviour<GameController>.Instance.GetActiveThemePackage().endlessThemePackage).themeContextAlt;

		return IsThemeContextAvailable(lMainContext) && IsThemeContextAvailable(lAltContext);
	}

	/// <summary>
	/// Collects bundled themes whose bundle is not yet cached; unbundled themes never need
	/// downloading.
	/// </summary>
	public string[] GetThemesToDownload()
	{
		List<string> lThemesToDownload = new List<string>();
		foreach(KeyValuePair<string,ThemeState> kPair in m_ThemeStates)
		{
			if(kPair.Value.UsesBundles())
			{
				if(!kPair.Value.IsCached())
				{
					lThemesToDownload.Add(kPair.Key);
				}
			}
		}
		return lThemesToDownload.ToArray();
	}

	/// <summary>
	/// Passing a null unload theme makes the unload list empty, so only the load list is produced.
	/// </summary>
	public static void GetThemesToLoad(
		EndlessThemeDescriptor pLoadTheme,
		EndlessThemePackage pThemePackage,
		out List<string> pLoadThemes)
	{
		List<string> lUnused;
		//Unload nothing and pretend the load will be first.
		GetThemesToLoadAndUnload(null, pLoadTheme, pThemePackage, out pLoadThemes, out lUnused);
	}

	/// <summary>
	/// Load list is the union of the core, boss and sub-theme main and alternate contexts, in that
	/// order with duplicates dropped. Unload list holds the unload theme's contexts minus anything
	/// still needed: loading contexts {A,B} and unloading {B,C} gives unload list {C}.
	/// </summary>
	public static void GetThemesToLoadAndUnload(
		EndlessThemeDescriptor pUnloadTheme,
		EndlessThemeDescriptor pLoadTheme,
		EndlessThemePackage pThemePackage,
		out List<string> pLoadThemes,
		out List<string> pUnloadThemes)
	{
		// The boss context comes from the active theme package, not from pThemePackage.
		ResourceMan.Context[] lLoadContexts =
		{
			pThemePackage.coreThemeContext,
			SingletonMonoBehaviour<GameController>.Instance.GetActiveThemePackage().bossThemePackage.themeContext,
			pLoadTheme.GetSubTheme(pThemePackage).themeContext,
			pLoadTheme.GetSubTheme(pThemePackage).themeContextAlt
		};

		// A null unload theme yields an empty array, so the unload loop below adds nothing.
		ResourceMan.Context[] lUnloadContexts = (pUnloadTheme != null)
			? new ResourceMan.Context[] {
				pUnloadTheme.GetSubTheme(pThemePackage).themeContext,
				pUnloadTheme.GetSubTheme(pThemePackage).themeContextAlt
			}
			: new ResourceMan.Context[0];

		pLoadThemes = new List<string>();
		for(int i = 0; i < lLoadContexts.Length; ++i)
		{
			ResourceMan.Context lContext = lLoadContexts[i];
			for(int j = 0; j < lContext.count; ++j)
			{
				if(!pLoadThemes.Contains(lContext[j]))
				{
					pLoadThemes.Add(lContext[j]);
				}
			}
		}

		pUnloadThemes = new List<string>();
		for(int i = 0; i < lUnloadContexts.Length; ++i)
		{
			ResourceMan.Context lContext = lUnloadContexts[i];
			for(int j = 0; j < lContext.count; ++j)
			{
				// Skipping names already in the load list keeps a theme shared by both descriptors
				// loaded.
				if(!pUnloadThemes.Contains(lContext[j])
					&& !pLoadThemes.Contains(lContext[j]))
				{
					pUnloadThemes.Add(lContext[j]);
				}
			}
		}
	}

	/// <summary>
	/// True only if every theme in the context is registered and cached; an empty context returns
	/// true, an unregistered theme returns false.
	/// </summary>
	public bool IsThemeContextAvailable(ResourceMan.Context lContext)
	{
		for(int i = 0; i < lContext.count; ++i)
		{
			ThemeState lState;
			if(m_ThemeStates.TryGetValue(lContext[i], out lState))
			{
				if(!(DebugSkipAssetBundles || lState.IsCached()))
				{
					return false;
				}
			}
			else
			{
				//Never even initialised
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Requires the bundle manifest to be loaded; otherwise it logs and returns with no state
	/// built. Each call replaces the theme map and the ResMan instance, so earlier registrations
	/// are discarded.
	/// </summary>
	public void Initialise(string[] lThemes, ThemeAssetBundleData lBundleData)
	{
		if(SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.AssetBundleManifestObject == null)
		{
			Debug.LogError("Too early to load themes");
			return;
		}

		m_ThemeStates = new Dictionary<string, ThemeState>();

		ResourceMan.ResMan.Instance = new ResourceMan.ResMan(false);

		const bool kForceLoadFromResources = false; //For debugging.

		for(int i = 0; i < lThemes.Length; ++i)
		{
			// A repeated name is logged and skipped; the first entry wins.
			if(m_ThemeStates.ContainsKey(lThemes[i]))
			{
				Debug.LogError("Did not expect duplicate themes to load");
				continue;
			}

			ThemeData lData = new ThemeData();
			lData.m_ThemeName = lThemes[i];
			ThemeAssetBundleData.ThemeEntry lThemeEntry = lBundleData.FindEntryForTheme(lThemes[i]);
			if(lThemeEntry != null)
			{
				lData.m_AssetBundleFullName = lThemeEntry.assetBundleName;
				Log(string.Format("Theme: {0} set to use asset bundle: {1}",
					lData.m_ThemeName, lData.m_AssetBundleFullName));
			}
			else
			{
				lData.m_AssetBundleFullName = null;
				Log("Theme doesn't use asset bundles:" + lData.m_ThemeName);
			}

			FFBundleManager.Modules.AssetSeparatorModule.DatabasePlayerView lDatabase = null;
			// Only a non-empty bundle name gets a database view, so both null and empty names make
			// the theme unbundled.
			if(!(kForceLoadFromResources) && !string.IsNullOrEmpty(lData.m_AssetBundleFullName))
			{
				//For debugging theme loading. It's nice to be able to iterate in the editor. And it's nice to be able to turn off the resources
				//(To save space) and force bundle loading.
				const bool lUseCache = false;
				lDatabase = FFBundleManager.Modules.AssetSeparatorModule.DatabasePlayerView.CreateAndInitialise(lData.m_ThemeName, lUseCache);
				// Parenting keeps the database view object under this manager's transform.
				lDatabase.transform.parent = transform;
			}

			ThemeState lThemeState = new ThemeState();
			lThemeState.m_ThemeData = lData;
			lThemeState.m_BundleDatabase = lDatabase;
			m_ThemeStates.Add(lThemeState.m_ThemeData.m_ThemeName, lThemeState);

			// Bundled themes register their index through an adapter over the database view;
			// others register with a null adapter.
			if(lThemeState.UsesBundles())
			{
				ResourceMan.ResMan.Instance.LoadThemeIndex(lThemeState.m_ThemeData.m_ThemeName, new ResManBundleAdapter(lThemeState.m_ThemeData.m_ThemeName, lThemeState.m_BundleDatabase));
			}
			else
			{
				ResourceMan.ResMan.Instance.LoadThemeIndex(lThemeState.m_ThemeData.m_ThemeName, (FFResourceAdapters.IResourceAdapter)null);
			}
		}

		if(kForceLoadFromResources)
		{
			LogError(" *** LOADING THEMES FROM RESOURCES - IGNORING BUNDLES **** ");
		}

		Log("Loaded ResMan Theme Indexes: " + string.Join(", ", lThemes));
	}

	//------------------------------------ Theme load/unload -------------------------------------

	private class LoadThemeJob
	{
		/// <summary>
		/// Coroutine stepped by LoadJobs; the load factories' callbacks write m_Progress, while
		/// unload jobs never set it, so they count 0 until they finish.
		/// </summary>
		public IEnumerator m_Job;
		public float m_Progress; //What progress this job has.

		/// <summary>
		/// The closure captures lJob so progress reported by the load coroutine lands on this job.
		/// </summary>
		public static LoadThemeJob CreateJobLoadBundle(ThemeManager lThemeMgr, int lQueue, ThemeState lThemeState)
		{
			LoadThemeJob lJob = new LoadThemeJob();
			lJob.m_Job = lThemeMgr.LoadThemeStateBundle(lThemeState, lQueue, delegate (float lProgress) 
			{
				lJob.m_Progress = lProgress;
			});
			return lJob;
		}

		public static LoadThemeJob CreateJobLoadBundleAssets(ThemeManager lThemeMgr, ThemeState lThemeState, int lQueue, int lConcurrentAssetLoads)
		{
			LoadThemeJob lJob = new LoadThemeJob();
			lJob.m_Job = lThemeMgr.LoadThemeStateAssets(lThemeState, lQueue, lConcurrentAssetLoads, delegate (float lProgress)
			{
				lJob.m_Progress = lProgress;
			});
			return lJob;
		}

		public static LoadThemeJob CreateJobUnloadThemeAssets(ThemeManager lThemeMgr, ThemeState lThemeState, int lMaxResourcesUnloadPerFrame)
		{
			LoadThemeJob lJob = new LoadThemeJob();
			lJob.m_Job = lThemeMgr.UnloadThemeStateAssets(lThemeState, lMaxResourcesUnloadPerFrame);
			return lJob;
		}

		public static void Unload(ThemeManager lThemeMgr, ThemeState lThemeState)
		{
			lThemeMgr.UnloadThemeStateBundle(lThemeState);
		}
	};

	/// <summary>
	/// Returns null for unregistered names; the load and unload coroutines below pass that on, so
	/// their theme names must be ones given to Initialise.
	/// </summary>
	public ThemeState GetThemeState(string lTheme)
	{
		ThemeState lState;
		if (m_ThemeStates.TryGetValue(lTheme, out lState))
		{
			return lState;
		}
		return null;
	}

	public IEnumerator LoadThemeBundles(string[] lThemes, int lConcurrentThemeLoads = 1, System.Action<float> lOnProgress = null)
	{
		LoadThemeJob[] lPendingJobs = new LoadThemeJob[lThemes.Length];
		// One concurrent load uses the configured queue; any other count passes -1 instead.
		int lQueue = (lConcurrentThemeLoads == 1) ? m_AssetBundleDownloadQueueId : -1;
		for(int i = 0; i < lThemes.Length; ++i)
		{
			lPendingJobs[i] = LoadThemeJob.CreateJobLoadBundle(this, lQueue, GetThemeState(lThemes[i]));
		}
		// Steps the shared scheduler once per frame, discarding its yielded values.
		IEnumerator lJobs = LoadJobs(lPendingJobs, lConcurrentThemeLoads, lOnProgress);
		while(lJobs.MoveNext())
		{
			yield return null;
		}
	}

	public IEnumerator LoadThemeBundleAssets(string[] lThemes, int lConcurrentThemeLoads = 1, int lConcurrentAssetLoads = 1, System.Action<float> lOnProgress = null)
	{
		LoadThemeJob[] lPendingJobs = new LoadThemeJob[lThemes.Length];
		int lQueue = (lConcurrentAssetLoads == 1) ? m_AssetBundleDownloadQueueId : -1;
		for(int i = 0; i < lThemes.Length; ++i)
		{
			lPendingJobs[i] = LoadThemeJob.CreateJobLoadBundleAssets(this, GetThemeState(lThemes[i]), lQueue, lConcurrentAssetLoads);
		}
		IEnumerator lJobs = LoadJobs(lPendingJobs, lConcurrentThemeLoads, lOnProgress);
		while(lJobs.MoveNext())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Same scheduling as the loaders, but the per-frame unload limit is passed to each theme's
	/// asset unload.
	/// </summary>
	public IEnumerator UnloadThemeAssets(string[] lThemes, int lMaxResourcesUnloadPerFrame, int lConcurrentThemeUnloads = 1, System.Action<float> lOnProgress = null)
	{
		LoadThemeJob[] lPendingJobs = new LoadThemeJob[lThemes.Length];
		for(int i = 0; i < lThemes.Length; ++i)
		{
			lPendingJobs[i] = LoadThemeJob.CreateJobUnloadThemeAssets(this, GetThemeState(lThemes[i]), lMaxResourcesUnloadPerFrame);
		}
		IEnumerator lJobs = LoadJobs(lPendingJobs, lConcurrentThemeUnloads, lOnProgress);
		while(lJobs.MoveNext())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Unloads one theme's bundle per frame after an initial frame of delay. With 3 themes progress
	/// reads 0, 1/3, 2/3 after each unload, then 1.0 at the end.
	/// </summary>
	public IEnumerator UnloadThemeBundles(string[] lThemes, System.Action<float> lOnProgress = null)
	{
		yield return null;
		for(int i = 0; i < lThemes.Length; ++i)
		{
			UnloadThemeStateBundle(GetThemeState(lThemes[i]));
			if(lOnProgress != null)
			{
				lOnProgress.Invoke((float)i / (float)lThemes.Length);
			}
			yield return null;
		}
		if(lOnProgress != null)
		{
			lOnProgress.Invoke(1.0f);
		}
	}

	/// <summary>
	/// Keeps at most lConcurrentJobs running, starting pending jobs in array order as slots free
	/// up. Progress is the running jobs' m_Progress plus one per finished job, over the total: 4
	/// jobs with 1 done and two running at 0.5 and 0.25 report (1 + 0.75) / 4 = 0.4375. An empty
	/// array ends at once without reporting progress.
	/// </summary>
	private IEnumerator LoadJobs(LoadThemeJob[] lJobs, int lConcurrentJobs, System.Action<float> lOnProgress = null)
	{
		if(lConcurrentJobs <= 0)
		{
			//Infinite concurrent jobs
			lConcurrentJobs = int.MaxValue;
		}
		List<LoadThemeJob> lPendingJobs = new List<LoadThemeJob>(lJobs);
		List<LoadThemeJob> lCurrentJobs = new List<LoadThemeJob>(lJobs.Length);
		List<LoadThemeJob> lCompleteJobs = new List<LoadThemeJob>(lJobs.Length);
		int lTotalJobs = lJobs.Length;
		while(lCompleteJobs.Count != lTotalJobs)
		{
			// Slots freed in the previous frame are refilled here before stepping, so a new job
			// starts the frame after another finishes.
			while(lPendingJobs.Count > 0 && lCurrentJobs.Count < lConcurrentJobs)
			{
				lCurrentJobs.Add(lPendingJobs[0]);
				lPendingJobs.RemoveAt(0);
			}
			float lTotalProgress = 0.0f;
			// Walking backwards lets RemoveAt drop a finished job without skipping the next one.
			for(int i = lCurrentJobs.Count - 1; i >= 0; --i)
			{
				if(lCurrentJobs[i].m_Job.MoveNext())
				{
					lTotalProgress += lCurrentJobs[i].m_Progress;
				}
				else
				{
					lCompleteJobs.Add(lCurrentJobs[i]);
					lCurrentJobs.RemoveAt(i);
				}
			}
			// A job that finished this frame contributes a full 1 through the complete count.
			lTotalProgress += lCompleteJobs.Count;
			if (lOnProgress != null)
			{
				lOnProgress.Invoke(lTotalProgress / ((float)lTotalJobs));
			}

			yield return null;
		}
	}

	/// <summary>
	/// The first yield delays work by one frame; an already loaded bundle then finishes the job
	/// with no progress reported. Progress is invoked without a null check, so callers must supply
	/// a callback, as CreateJobLoadBundle does.
	/// </summary>
	private IEnumerator LoadThemeStateBundle(ThemeState lThemeState, int lQueue, System.Action<float> lOnProgress = null)
	{
		yield return null;
		if (!lThemeState.IsBundleLoaded())
		{
			var lOperation = SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.LoadAssetBundle(lThemeState.m_ThemeData.m_AssetBundleFullName, lQueue);
			while(!(lOperation.IsDone()))
			{
				lOnProgress.Invoke(lOperation.Progress());
				yield return null;
			}
		}
	}

	public void UnloadThemeStateBundle(ThemeState lThemeState)
	{
		if (lThemeState.UsesBundles())
		{
			SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.UnloadAssetBundle(lThemeState.m_ThemeData.m_AssetBundleFullName);
		}
	}


	/// <summary>
	/// Checks run in order and each ends the job quietly: unbundled, not cached (logged as an
	/// error), bundle not loaded, assets already loaded. Only a bundled theme with a loaded bundle
	/// and unloaded assets reaches the asset load.
	/// </summary>
	private IEnumerator LoadThemeStateAssets(ThemeState lThemeState, int lQueue, int lConcurrentAssetLoads, System.Action<float> lOnProgress)
	{
		yield return null;

		//Precondition checks.
		if(!(lThemeState.UsesBundles()))
		{
			//Nothing to load
			Log("This theme doesn't use a bundle. No need to load it " + lThemeState.m_ThemeData.m_ThemeName);
			yield break;
		}
		else if(!lThemeState.IsCached())
		{
			LogError("This theme's bundle needs downloading first " + lThemeState.m_ThemeData.m_ThemeName);
			yield break;
		}
		else if(!(lThemeState.IsBundleLoaded()))
		{
			Log("Theme bundle needs to be loaded before loading assets! " + lThemeState.m_ThemeData.m_ThemeName);
			yield break;
		}
		else if(lThemeState.AreAssetsLoaded())
		{
			Log("This theme is already loaded! " + lThemeState.m_ThemeData.m_ThemeName);
			yield break;
		}

		// Real time is used so the logged duration does not depend on time scale.
		float lStartedTime = Time.realtimeSinceStartup;

		Log("Load bundle assets");
		IEnumerator lLoad = lThemeState.m_BundleDatabase.LoadAssetsFromBundle(lThemeState.m_ThemeData.m_AssetBundleFullName, lQueue, lConcurrentAssetLoads, delegate (float lProgress) {
			if(lOnProgress != null)
			{
				lOnProgress(lProgress);
			}
		});
		while(lLoad.MoveNext())
		{
			yield return null;
		}

		float lAssetsLoadedTime = Time.realtimeSinceStartup - lStartedTime;

		Log(string.Format("Loaded bundle assets for theme: {0} Loaded assets in {1}", 
			lThemeState.m_ThemeData.m_ThemeName, lAssetsLoadedTime));
	}

	
	/// <summary>
	/// Does nothing for unbundled themes or when the database assets are not in the Loaded state;
	/// otherwise unloads at most lMaxResourcesUnloadPerFrame resources each frame.
	/// </summary>
	public IEnumerator UnloadThemeStateAssets(ThemeState lThemeState, int lMaxResourcesUnloadPerFrame = 5)
	{
		yield return null;
		if(lThemeState.UsesBundles())
		{
			if (lThemeState.m_BundleDatabase.BundleAssetState == FFBundleManager.Modules.AssetSeparatorModule.DatabasePlayerView.eBundleAssetState.Loaded)
			{
				IEnumerator lUnload = lThemeState.m_BundleDatabase.UnloadBundleAssets(lMaxResourcesUnloadPerFrame);
				while(lUnload.MoveNext())
				{
					yield return null;
				}
			}
		}
	}

	public void LogBundleStates()
	{
		StringBuilder lUnbundledLog = new StringBuilder();
		StringBuilder lLoadedLog = new StringBuilder();
		StringBuilder lCachedLog = new StringBuilder();
		StringBuilder lNeedsDownloadingLog = new StringBuilder();
		foreach(KeyValuePair<string, ThemeState> kPair in m_ThemeStates)
		{
			ThemeState lState = kPair.Value;
			// Buckets by precedence: unbundled, then assets loaded, then cached, else needs
			// downloading, so each theme is listed once.
			StringBuilder lLog = (!lState.UsesBundles()) ?
				lUnbundledLog : ((lState.AreAssetsLoaded()) ?
					lLoadedLog : ((lState.IsCached()) ?
						lCachedLog : 
						lNeedsDownloadingLog));
			lLog.AppendFormat("{0}\n", lState.m_ThemeData.m_ThemeName);
		}
		Log(string.Format("THEME STATES:\nNon-bundled:\n{0}\nLoaded:\n{1}\nCached:\n{2}\nNeeds Downloading:\n{3}", 
			lUnbundledLog.ToString(),
			lLoadedLog.ToString(),
			lCachedLog.ToString(),
			lNeedsDownloadingLog.ToString()));
	}

	/// <summary>
	/// Only takes effect while DownloadThemes is running, since it clears the flag when it starts.
	/// </summary>
	public void SkipDownload()
	{
		m_SkipDownloadPending = true;
		Log("Skip download pressed");
	}

	/// <summary>
	/// Downloads the themes that need it one after another, each frame checking for an error,
	/// reporting progress, honouring a skip and waiting for Loaded. An error calls lOnError and
	/// ends all remaining downloads.
	/// </summary>
	public IEnumerator DownloadThemes(System.Action<float> lOnProgress, System.Action lOnError = null)
	{
		// Clears any skip requested before this download began.
		m_SkipDownloadPending = false;
		string[] lThemesToDownload = GetThemesToDownload();
		for(int i = 0; i < lThemesToDownload.Length; ++i)
		{
			ThemeState lState = GetThemeState(lThemesToDownload[i]);
			var lOperation = SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.LoadAssetBundle(lState.m_ThemeData.m_AssetBundleFullName, m_AssetBundleDownloadQueueId);
			while(true)
			{
				string lDownloadError = SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.GetDownloadError(lState.m_ThemeData.m_AssetBundleFullName);
				if(!string.IsNullOrEmpty(lDownloadError))
				{
					LogError(string.Format("[ThemeMgr] Error downloading bundle: {0} Error:{1}", lState.m_ThemeData.m_AssetBundleFullName, lDownloadError));
					if(lOnError != null)
					{
						lOnError.Invoke();
					}
					yield break;
				}

				float lDownloadProgress = SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.GetLoadingProgress(lState.m_ThemeData.m_AssetBundleFullName);
				if(lOnProgress != null)
				{
					// Overall progress counts finished themes plus the current fraction: the
					// second of 4 at 0.5 reports (1 + 0.5) / 4 = 0.375.
					lOnProgress((i + lDownloadProgress) / (float)lThemesToDownload.Length);
				}
				// A skip unloads the bundle in progress and abandons the rest of the list.
				if(m_SkipDownloadPending)
				{
					Log("Skipping downloads during download of " + lState.m_ThemeData.m_AssetBundleFullName);
					m_SkipDownloadPending = false;
					SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.UnloadAssetBundle(lState.m_ThemeData.m_AssetBundleFullName);
					yield break;
				}

				var lLoadedState = SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.GetLoadedState(lState.m_ThemeData.m_AssetBundleFullName);
				if(lLoadedState == FFBundleManager.AssetBundleManager.LoadedState.Loaded)
				{
					break;
				}
				yield return null;
			}

			string lError;
			// Confirms the bundle really loaded before unloading it; a null result is treated as a
			// download failure.
			FFBundleManager.LoadedAssetBundle lLoadedBundle = SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.GetLoadedAssetBundle(lState.m_ThemeData.m_AssetBundleFullName, out lError);
			if(lLoadedBundle == null)
			{
				LogError(string.Format("[ThemeMgr] Error downloading bundle for theme: {0} Error:{1}", lThemesToDownload[i], lError));
				if(lOnError != null)
				{
					lOnError.Invoke();
				}
				yield break;
			}

			//Downloaded and cached - unload it until it is needed.
			SingletonMonoBehaviour<FFBundleManager.AssetBundleManager>.Instance.UnloadAssetBundle(lState.m_ThemeData.m_AssetBundleFullName);
		}
	}

	/// <summary>
	/// Prefixes every message from this manager with the same tag.
	/// </summary>
	private static void Log(string lMsg)
	{
		MoonBug.Log("[ThemeMgr] " + lMsg, false);
	}

	private static void LogError(string lMsg)
	{
		MoonBug.LogError("[ThemeMgr] " + lMsg, false);
	}
};

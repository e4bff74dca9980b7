/*
 * Keeps one track layer matrix per layer and per resolved theme, loads them asynchronously and
 * shares each one among the theme contexts that resolve to it. Initialise stores four asset paths
 * in MatrixLayer order. LoadLayerMatricesForThemes finds, for each path and context, the theme
 * that holds the file, then creates or reuses an Entry and runs every new load as an interleaved
 * coroutine. Lookups search a context from its last theme backwards, and
 * UnloadLayerMatricesForThemes drops one reference per context, destroying matrices left with
 * none. entriesByTheme stays null until the first load, and of the readers only GetAllEntries
 * checks for that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrivaRo.FFResourceAdapters;
using ResourceMan;
using UnityEngine;

public class ThemedLayerMatrices : MonoBehaviour
{
	/// <summary>
	/// One matrix for one layer and theme; themeContextReferences works as a reference count, and a
	/// context can appear in it more than once.
	/// </summary>
	[SerializeField]
	public class Entry
	{
		public ThemedLayerMatrices.MatrixLayer matrixLayer;
		public string theme;
		public TrackLayerMatrix matrix;
		public List<ResourceMan.Context> themeContextReferences = new List<ResourceMan.Context>();

		/// <summary>
		/// Validates once per reference, so a context listed twice validates twice.
		/// </summary>
		public void ValidateForActiveThemeContexts()
		{
			for (int i = 0; i < this.themeContextReferences.Count; i++)
			{
				this.matrix.ValidateForTheme(this.themeContextReferences[i]);
			}
		}
	}

	public enum MatrixLayer
	{
		Laneitems,
		Boost,
		BaseMeshes,
		Decorations
	}

	/// <summary>
	/// Equals the number of MatrixLayer values; the arrays here are sized from
	/// trackLayerMatrixPaths instead.
	/// </summary>
	public const int kMatrixLayerNum = 4;

	/// <summary>
	/// Indexed by (int)MatrixLayer; each dictionary maps a resolved theme name to its Entry.
	/// </summary>
	private Dictionary<string, ThemedLayerMatrices.Entry>[] entriesByTheme;

	private DecorationLevel decorationlevel;

	private string[] trackLayerMatrixPaths;

	public void Initialise(DecorationLevel pDecorationLevel, string pLaneItemPath, string pBoostLayerPath, string pBaseMeshPath, string pDecorationPath)
	{
		this.decorationlevel = pDecorationLevel;
		// The order must match MatrixLayer, because loading casts each array index to a layer.
		this.trackLayerMatrixPaths = new string[]
		{
			pLaneItemPath,
			pBoostLayerPath,
			pBaseMeshPath,
			pDecorationPath
		};
	}

	public TrackLayerMatrix GetMatrixWithContext(ResourceMan.Context pThemeContext, ThemedLayerMatrices.MatrixLayer pLayer)
	{
		return this.GetLayerMatrix(pThemeContext, ref this.entriesByTheme[(int)pLayer]);
	}

	/// <summary>
	/// Layers with no entry for the context, or whose matrix is still loading and so null, are
	/// skipped, so the list can hold fewer than four.
	/// </summary>
	public List<TrackLayerMatrix> GetAllMatricesWithContext(ResourceMan.Context pThemeContext)
	{
		List<TrackLayerMatrix> list = new List<TrackLayerMatrix>();
		for (int i = 0; i < this.entriesByTheme.Length; i++)
		{
			TrackLayerMatrix matrixWithContext = this.GetMatrixWithContext(pThemeContext, (ThemedLayerMatrices.MatrixLayer)i);
			if (matrixWithContext != null)
			{
				list.Add(matrixWithContext);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns true as soon as any one layer has a matrix, not only when all four do.
	/// </summary>
	public bool AreMatricesLoadedForContext(ResourceMan.Context pThemeContext)
	{
		for (int i = 0; i < this.entriesByTheme.Length; i++)
		{
			TrackLayerMatrix matrixWithContext = this.GetMatrixWithContext(pThemeContext, (ThemedLayerMatrices.MatrixLayer)i);
			if (matrixWithContext != null)
			{
				return true;
			}
		}
		return false;
	}

	public void RunValidation()
	{
		for (int i = 0; i < this.entriesByTheme.Length; i++)
		{
			using (Dictionary<string, ThemedLayerMatrices.Entry>.Enumerator enumerator = this.entriesByTheme[i].GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, ThemedLayerMatrices.Entry> pair = enumerator.Current;
					pair.Value.ValidateForActiveThemeContexts();
				}
			}
		}
	}

	private bool TryGetLayerMatrixEntry(string pTheme, ThemedLayerMatrices.MatrixLayer pLayer, out ThemedLayerMatrices.Entry pMatrixEntry)
	{
		return this.entriesByTheme[(int)pLayer].TryGetValue(pTheme, out pMatrixEntry);
	}

	/// <summary>
	/// Scans the context from its last theme to its first and returns the first hit. For example,
	/// with context [base, winter] and entries for both, winter's matrix wins. entry.matrix stays
	/// null until its LoadMatrix finishes, so a hit can still return null.
	/// </summary>
	private TrackLayerMatrix GetLayerMatrix(ResourceMan.Context pThemeContext, ref Dictionary<string, ThemedLayerMatrices.Entry> pMatrices)
	{
		int count = pThemeContext.count;
		while (--count >= 0)
		{
			ThemedLayerMatrices.Entry entry;
			if (pMatrices.TryGetValue(pThemeContext[count], out entry))
			{
				return entry.matrix;
			}
		}
		return null;
	}

	/// <summary>
	/// Entries whose load has not finished add a null.
	/// </summary>
	public List<TrackLayerMatrix> GetAllLayerMatrices()
	{
		List<TrackLayerMatrix> list = new List<TrackLayerMatrix>();
		for (int i = 0; i < this.entriesByTheme.Length; i++)
		{
			using (Dictionary<string, ThemedLayerMatrices.Entry>.Enumerator enumerator = this.entriesByTheme[i].GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, ThemedLayerMatrices.Entry> pair = enumerator.Current;
					list.Add(pair.Value.matrix);
				}
			}
		}
		return list;
	}

	public List<ThemedLayerMatrices.Entry> GetAllEntries()
	{
		List<ThemedLayerMatrices.Entry> list = new List<ThemedLayerMatrices.Entry>();
		if (this.entriesByTheme != null)
		{
			for (int i = 0; i < this.entriesByTheme.Length; i++)
			{
				using (Dictionary<string, ThemedLayerMatrices.Entry>.Enumerator enumerator = this.entriesByTheme[i].GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<string, ThemedLayerMatrices.Entry> pair = enumerator.Current;
						list.Add(pair.Value);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The first MoveNext only reaches the opening yield, so the resource request starts on the
	/// second step. The entry gets its matrix only after SetData has run to the end.
	/// </summary>
	private IEnumerator LoadMatrix(ThemedLayerMatrices.Entry pEntryToPopulate, string pMatrixPath, IList<ResourceMan.Context> pLoadForThemes, ResourceMan.Context pMatrixThemeContext, Dictionary<string, TrackNodePool> pTrackPool, YieldTimer pYieldTimer)
	{
		yield return null;
		IResourceAdapterRequest dataRequest = ResourceMan.ResMan.Instance.LoadObjectWithThemeAsync(pEntryToPopulate.theme, pMatrixPath, typeof(TrackLayerMatrixData));
		while (!dataRequest.IsDone())
		{
			pYieldTimer.ForceYield();
			yield return null;
			pYieldTimer.ResumedFromYield();
		}
		TrackLayerMatrixData matrixData = (TrackLayerMatrixData)dataRequest.Asset;
		matrixData.RunValidation();
		TrackLayerMatrix matrixInstance = new GameObject(ResMan.PrettyAssetName(pMatrixPath)).AddComponent<TrackLayerMatrix>();
		// Matrices are grouped under a child transform named after their theme, which is created
		// if missing.
		matrixInstance.transform.parent = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(base.transform, pEntryToPopulate.theme);
		IEnumerator matrixInitJob = matrixInstance.SetData(pMatrixThemeContext, pLoadForThemes, matrixData, pTrackPool, this.decorationlevel, pYieldTimer);
		// Steps SetData by hand, so each inner step becomes one outer step and the inner yielded
		// values are dropped.
		while (matrixInitJob.MoveNext())
		{
			yield return null;
			pYieldTimer.ResumedFromYield();
		}
		pEntryToPopulate.matrix = matrixInstance;
		yield break;
	}

	public IEnumerator LoadLayerMatricesForThemes(IList<ResourceMan.Context> pLoadForThemes, Dictionary<string, TrackNodePool> pTrackPool, YieldTimer pYieldTimer, Action<float> pOnProgress = null)
	{
		// Created lazily on the first load, with one dictionary per stored path.
		if (this.entriesByTheme == null)
		{
			this.entriesByTheme = new Dictionary<string, ThemedLayerMatrices.Entry>[this.trackLayerMatrixPaths.Length];
			for (int i = 0; i < this.entriesByTheme.Length; i++)
			{
				this.entriesByTheme[i] = new Dictionary<string, ThemedLayerMatrices.Entry>();
			}
		}
		List<IEnumerator> pendingLoads = new List<IEnumerator>();
		for (int matrixIndex = 0; matrixIndex < this.trackLayerMatrixPaths.Length; matrixIndex++)
		{
			string matrixPath = this.trackLayerMatrixPaths[matrixIndex];
			ThemedLayerMatrices.MatrixLayer layer = (ThemedLayerMatrices.MatrixLayer)matrixIndex;
			for (int i2 = 0; i2 < pLoadForThemes.Count; i2++)
			{
				// A null result means no theme in this context has the file, so the error is
				// logged and no entry or reference is made.
				string matrixTheme = this.FindThemeForAssetPath(pLoadForThemes[i2], matrixPath);
				if (matrixTheme == null)
				{
					Debug.LogError(string.Format("TrackBuilder could not load TrackLayerMatrixData at path: {0} with ThemeContext: {1}\n", matrixPath, pLoadForThemes[i2]), base.gameObject);
				}
				else
				{
					ThemedLayerMatrices.Entry entry;
					// The first context that resolves to a theme creates the entry and queues its
					// load; later ones only add a reference. For example, if contexts [base] and
					// [base, winter] both find the Boost file only in base, that file loads once
					// and gets two references.
					if (!this.TryGetLayerMatrixEntry(matrixTheme, layer, out entry))
					{
						entry = new ThemedLayerMatrices.Entry
						{
							matrixLayer = layer,
							theme = matrixTheme,
							matrix = null,
							themeContextReferences = new List<ResourceMan.Context>
							{
								pLoadForThemes[i2]
							}
						};
						this.entriesByTheme[(int)layer].Add(matrixTheme, entry);
						pendingLoads.Add(this.LoadMatrix(entry, matrixPath, pLoadForThemes, pLoadForThemes[i2], pTrackPool, pYieldTimer));
					}
					else
					{
						entry.themeContextReferences.Add(pLoadForThemes[i2]);
					}
				}
			}
		}
		int totalJobs = pendingLoads.Count;
		while (pendingLoads.Count > 0)
		{
			// Each pass advances 1 job in realtime mode and 20 otherwise. Iterating from the end
			// keeps RemoveAt from shifting jobs not yet visited. With 30 pending jobs in
			// non-realtime mode, a pass steps indices 29 down to 10.
			int jobsPerYield = (!pYieldTimer.IsRealtime) ? 20 : 1;
			for (int i3 = pendingLoads.Count - 1; i3 >= 0; i3--)
			{
				if (!pendingLoads[i3].MoveNext())
				{
					pendingLoads.RemoveAt(i3);
				}
				if (--jobsPerYield <= 0)
				{
					break;
				}
			}
			if (pOnProgress != null)
			{
				// When totalJobs is 0 this loop never runs, so there is no division by zero. With
				// 8 jobs and 2 left, progress is 6/8 = 0.75.
				float progress = (float)(totalJobs - pendingLoads.Count) / (float)totalJobs;
				pOnProgress(progress);
			}
			if (pYieldTimer.ShouldYield())
			{
				// A zero-second wait resumes on a later frame.
				yield return new WaitForSeconds(0f);
				pYieldTimer.ResumedFromYield();
			}
		}
		yield break;
	}

	public IEnumerator UnloadLayerMatricesForThemes(IList<ResourceMan.Context> pThemeContexts, YieldTimer pTimer, Action<float> pOnProgress = null)
	{
		yield return null;
		List<ThemedLayerMatrices.Entry> matricesToDestroy = new List<ThemedLayerMatrices.Entry>();
		List<ThemedLayerMatrices.Entry> allMatrices = this.GetAllEntries();
		for (int matrixIndex = 0; matrixIndex < allMatrices.Count; matrixIndex++)
		{
			ThemedLayerMatrices.Entry matrixEntry = allMatrices[matrixIndex];
			for (int i = 0; i < pThemeContexts.Count; i++)
			{
				ResourceMan.Context unloadTheme = pThemeContexts[i];
				// LastIndexOf removes one reference per listed context. A context added twice
				// therefore needs two unloads before its entry is freed. Entries are removed from
				// the table at once but destroyed in the loop below.
				int num = matrixEntry.themeContextReferences.LastIndexOf(unloadTheme);
				if (num != -1)
				{
					matrixEntry.themeContextReferences.RemoveAt(num);
					if (matrixEntry.themeContextReferences.Count == 0)
					{
						matricesToDestroy.Add(matrixEntry);
						this.entriesByTheme[(int)matrixEntry.matrixLayer].Remove(matrixEntry.theme);
					}
				}
			}
		}
		// Destroys one matrix object per step, forcing a yield after each.
		for (int matrixIndex = 0; matrixIndex < matricesToDestroy.Count; matrixIndex++)
		{
			UnityEngine.Object.Destroy(matricesToDestroy[matrixIndex].matrix.gameObject);
			pTimer.ForceYield();
			yield return null;
		}
		yield break;
	}

	public IEnumerator BuildPoolRequirements(float pMaxViewableDistance, float pMaxObjectDistance, float pSampleStepSize, YieldTimer pYieldTimer, Action<float> pOnProgressReport = null)
	{
		// Only matrices whose asset requirements are not built yet are gathered, so a second call
		// skips finished ones.
		List<TrackLayerMatrix> matrices = new List<TrackLayerMatrix>();
		for (int i = 0; i < this.entriesByTheme.Length; i++)
		{
			using (Dictionary<string, ThemedLayerMatrices.Entry>.Enumerator enumerator = this.entriesByTheme[i].GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, ThemedLayerMatrices.Entry> pair = enumerator.Current;
					TrackLayerMatrix matrix = pair.Value.matrix;
					if (!matrix.AreAssetRequirementsBuilt())
					{
						matrices.Add(matrix);
					}
				}
			}
		}
		for (int j = 0; j < matrices.Count; j++)
		{
			// Overall progress is (j + inner progress) / count; for the second of four matrices at
			// half done, (1 + 0.5) / 4 = 0.375.
			IEnumerator pathBuilding = matrices[j].BuildPoolRequirements(this.decorationlevel, pMaxViewableDistance, pMaxObjectDistance, pSampleStepSize, pYieldTimer, delegate(float progress)
			{
				if (pOnProgressReport != null)
				{
					pOnProgressReport(((float)j + progress) / (float)matrices.Count);
				}
			});
			// Inner steps run back to back in the same frame until the timer asks to yield; only
			// then is the current inner value passed up.
			while (pathBuilding.MoveNext())
			{
				if (pYieldTimer.ShouldYield())
				{
					object pNext = pathBuilding.Current;
					yield return pNext;
					pYieldTimer.ResumedFromYield();
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Uses the same backward scan as GetLayerMatrix, but checks for the file through
	/// ResMan.HasFile and returns the theme name, or null when no theme has the file.
	/// </summary>
	private string FindThemeForAssetPath(ResourceMan.Context pThemeContext, string pPath)
	{
		int count = pThemeContext.count;
		while (--count >= 0)
		{
			if (ResMan.Instance.HasFile(pThemeContext[count], pPath))
			{
				return pThemeContext[count];
			}
		}
		return null;
	}
}

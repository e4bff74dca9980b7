using System;
using System.Collections.Generic;
using BrivaRo.FFResourceAdapters;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ResourceMan
{
	/// <summary>
	/// Loads assets by theme. Each theme has an index of its files; a theme either reads them from
	/// Resources/Themes/(theme)/ or through an adapter (a bundle). A context lookup takes the file from
	/// the last theme of the context that has it.
	/// </summary>
	public class ResMan
	{
		public const string kThemesFolder = "Themes/";

		[Serializable]
		public class FileIndex
		{
			public string[] files = new string[0];

			/// <summary>
			/// An index file missing from Resources gives an empty index.
			/// </summary>
			public static FileIndex Load(string pResourcePath)
			{
				TextAsset lText = Resources.Load<TextAsset>(pResourcePath);
				if (lText == null)
				{
					return new FileIndex();
				}
				return JsonUtility.FromJson<FileIndex>(lText.text);
			}
		}

		private class ThemeIndex
		{
			public IResourceAdapter adapter;
			public HashSet<string> files;
		}

		public static ResMan Instance { get; set; }

		private static Dictionary<string, Object> s_LoadedResources = new Dictionary<string, Object>();

		private Dictionary<string, ThemeIndex> m_Themes = new Dictionary<string, ThemeIndex>();
		private bool m_LogLoads;

		public ResMan(bool pLogLoads)
		{
			m_LogLoads = pLogLoads;
		}

		public void LoadThemeIndex(string pTheme, IResourceAdapter pAdapter)
		{
			string[] lFiles = (pAdapter != null) ? pAdapter.GetFileList() : FileIndex.Load(kThemesFolder + pTheme + "/index").files;
			ThemeIndex lIndex = new ThemeIndex();
			lIndex.adapter = pAdapter;
			lIndex.files = new HashSet<string>(lFiles);
			m_Themes[pTheme] = lIndex;
		}

		public bool HasFile(string pTheme, string pPath)
		{
			ThemeIndex lIndex;
			return !string.IsNullOrEmpty(pPath) && m_Themes.TryGetValue(pTheme, out lIndex) && lIndex.files.Contains(pPath);
		}

		public T LoadObjectWithContext<T>(Context pContext, string pPath) where T : Object
		{
			for (int i = pContext.count - 1; i >= 0; --i)
			{
				if (HasFile(pContext[i], pPath))
				{
					IResourceAdapterRequest lRequest = LoadObjectWithThemeAsync(pContext[i], pPath, typeof(T));
					return lRequest.Asset as T;
				}
			}
			if (m_LogLoads)
			{
				Debug.LogWarning("[ResMan] No theme of " + pContext + " has " + pPath);
			}
			return null;
		}

		public IResourceAdapterRequest LoadObjectWithThemeAsync(string pTheme, string pPath, Type pType)
		{
			if (m_LogLoads)
			{
				Debug.Log("[ResMan] Load " + pPath + " from " + pTheme);
			}
			ThemeIndex lIndex = m_Themes[pTheme];
			if (lIndex.adapter != null)
			{
				return lIndex.adapter.LoadAssetAsync(pPath, pType);
			}
			return new ResourceAdapterRequest(LoadResource(kThemesFolder + pTheme + "/" + pPath, pType));
		}

		/// <summary>
		/// "Prefabs/Track Prefabs/Straight 40.prefab" gives "Straight 40".
		/// </summary>
		public static string PrettyAssetName(string pPath)
		{
			if (string.IsNullOrEmpty(pPath))
			{
				return pPath;
			}
			string lName = pPath.Substring(pPath.LastIndexOf('/') + 1);
			int lDot = lName.IndexOf('.');
			return lDot > 0 ? lName.Substring(0, lDot) : lName;
		}

		/// <summary>
		/// Loads a file under Resources by its path with extension. Data assets (ScriptableObject
		/// types) are filled from the file's JSON; a prefab with a JSON description is built from it;
		/// anything else comes from Resources.Load. Loads are cached.
		/// </summary>
		public static Object LoadResource(string pPathWithExtension, Type pType)
		{
			string lPath = pPathWithExtension;
			int lDot = lPath.LastIndexOf('.');
			if (lDot > lPath.LastIndexOf('/'))
			{
				lPath = lPath.Substring(0, lDot);
			}

			string lKey = lPath + "|" + pType.FullName;
			Object lLoaded;
			if (s_LoadedResources.TryGetValue(lKey, out lLoaded) && lLoaded != null)
			{
				return lLoaded;
			}

			if (typeof(ScriptableObject).IsAssignableFrom(pType))
			{
				TextAsset lText = Resources.Load<TextAsset>(lPath);
				if (lText != null)
				{
					lLoaded = ScriptableObject.CreateInstance(pType);
					JsonUtility.FromJsonOverwrite(lText.text, lLoaded);
					lLoaded.name = PrettyAssetName(pPathWithExtension);
				}
			}
			else if (pType == typeof(GameObject))
			{
				TextAsset lText = Resources.Load<TextAsset>(lPath);
				lLoaded = (lText != null) ? PrefabDescription.BuildTemplate(lText.text, lPath) : Resources.Load(lPath, pType);
			}
			else
			{
				lLoaded = Resources.Load(lPath, pType);
			}

			s_LoadedResources[lKey] = lLoaded;
			return lLoaded;
		}
	}
}

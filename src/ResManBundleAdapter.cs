using System;
using BrivaRo.FFBundleManager;
using BrivaRo.FFBundleManager.Modules.AssetSeparatorModule;
using BrivaRo.FFResourceAdapters;

/// <summary>
/// Serves a bundled theme's files to ResMan from the theme's asset database; the file list is the
/// index of the theme's bundle.
/// </summary>
public class ResManBundleAdapter : IResourceAdapter
{
	private string m_Theme;
	private DatabasePlayerView m_Database;

	public ResManBundleAdapter(string pTheme, DatabasePlayerView pDatabase)
	{
		m_Theme = pTheme;
		m_Database = pDatabase;
	}

	public string[] GetFileList()
	{
		string lBundleName = SingletonMonoBehaviour<ThemeManager>.Instance.GetThemeState(m_Theme).m_ThemeData.m_AssetBundleFullName;
		return new LoadedAssetBundle(lBundleName).GetAllAssetNames();
	}

	public IResourceAdapterRequest LoadAssetAsync(string pPath, Type pType)
	{
		return new ResourceAdapterRequest(m_Database.LoadAsset(pPath, pType));
	}
}

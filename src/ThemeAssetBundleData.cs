using System;

/// <summary>
/// Which themes come from an asset bundle; a theme without an entry is read from Resources.
/// </summary>
[Serializable]
public class ThemeAssetBundleData
{
	[Serializable]
	public class ThemeEntry
	{
		public string theme;
		public string assetBundleName;
	}

	public ThemeEntry[] entries = new ThemeEntry[0];

	public ThemeEntry FindEntryForTheme(string pTheme)
	{
		return Array.Find(entries, lEntry => lEntry.theme == pTheme);
	}
}

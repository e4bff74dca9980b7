/*
 * Holds one game's serialised theme data and answers questions about it. The boss package is built
 * from its data on first use and then cached. GetAllThemes gathers the theme names of the endless,
 * transition, sub-theme and boss contexts. FindTrackLayerVisualisation looks in the boss package
 * first and only then in the endless themes. RunValidation throws on the first broken rule it
 * finds, so a single run reports only one problem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValidationUtility;

/// <summary>
/// Everything themed in one game: the endless themes, the boss theme and which themes come from
/// asset bundles.
/// </summary>
[Serializable]
public class GameThemePackage : IValidatable
{
	public string name;
	public EndlessThemePackage endlessThemePackage = new EndlessThemePackage();
	public BossThemePackageData bossThemePackageData = new BossThemePackageData();
	public ThemeAssetBundleData themeAssetBundleData = new ThemeAssetBundleData();

	/// <summary>
	/// Kept out of serialisation. It is built once, from whatever bossThemePackageData holds when
	/// bossThemePackage is first read.
	/// </summary>
	[NonSerialized]
	private BossThemePackage m_BossThemePackage;

	public BossThemePackage bossThemePackage
	{
		get
		{
			if (m_BossThemePackage == null)
			{
				m_BossThemePackage = new BossThemePackage(bossThemePackageData);
			}
			return m_BossThemePackage;
		}
	}

	/// <summary>
	/// Every theme named by any context of the package, each once, in first-seen order.
	/// </summary>
	public List<string> GetAllThemes()
	{
		List<ResourceMan.Context> lContexts = new List<ResourceMan.Context>();
		lContexts.Add(endlessThemePackage.coreThemeContext);
		lContexts.Add(endlessThemePackage.transition.themeContext);
		for (int i = 0; i < endlessThemePackage.themes.Length; ++i)
		{
			EndlessSubTheme[] lSubThemes = endlessThemePackage.themes[i].subThemes;
			for (int j = 0; j < lSubThemes.Length; ++j)
			{
				lContexts.Add(lSubThemes[j].themeContext);
				lContexts.Add(lSubThemes[j].themeContextAlt);
			}
		}
		// Boss contexts are added last, so endless theme names come first in the result.
		lContexts.AddRange(bossThemePackage.GetAllContexts());

		List<string> lThemes = new List<string>();
		for (int i = 0; i < lContexts.Count; ++i)
		{
			for (int j = 0; j < lContexts[i].count; ++j)
			{
				// Contains is a linear search. For example, contexts [a, b] and [b, c] yield [a,
				// b, c].
				if (!lThemes.Contains(lContexts[i][j]))
				{
					lThemes.Add(lContexts[i][j]);
				}
			}
		}
		return lThemes;
	}

	/// <summary>
	/// "boss", a sub-theme name or a theme name (its first sub-theme); null when nothing matches.
	/// </summary>
	public ResourceMan.Context FindTrackLayerVisualisation(string pIdentifier)
	{
		ResourceMan.Context lContext = bossThemePackage.FindTrackLayerVisualisation(pIdentifier);
		// The loop stops at the first match, so a boss answer is never replaced. Within a theme,
		// the theme's own name is tested before its sub-theme names. A matching theme with no
		// sub-themes yields nothing and the search moves on.
		for (int i = 0; lContext == null && i < endlessThemePackage.themes.Length; ++i)
		{
			EndlessTheme lTheme = endlessThemePackage.themes[i];
			if (string.Equals(lTheme.name, pIdentifier, StringComparison.OrdinalIgnoreCase) && lTheme.subThemes.Length > 0)
			{
				lContext = lTheme.subThemes[0].themeContext;
			}
			for (int j = 0; lContext == null && j < lTheme.subThemes.Length; ++j)
			{
				if (string.Equals(lTheme.subThemes[j].name, pIdentifier, StringComparison.OrdinalIgnoreCase))
				{
					lContext = lTheme.subThemes[j].themeContext;
				}
			}
		}
		return lContext;
	}

	public void RunValidation()
	{
		if (endlessThemePackage.themes.Length == 0)
		{
			throw new ValidationException("Theme package " + name + " has no endless themes", (GameObject)null);
		}
		for (int i = 0; i < endlessThemePackage.themes.Length; ++i)
		{
			if (endlessThemePackage.themes[i].subThemes.Length == 0)
			{
				throw new ValidationException("Endless theme " + endlessThemePackage.themes[i].name + " has no sub-themes", (GameObject)null);
			}
		}
		// The transition context must name at least one theme.
		if (endlessThemePackage.transition.themeContext.count == 0)
		{
			throw new ValidationException("Theme package " + name + " has no transition theme context", (GameObject)null);
		}
	}
}

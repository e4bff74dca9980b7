/*
 * Indexes the package's arrays directly, so indices must be in range. A transition keeps indices 0
 * and 0, so GetThemeContext and GetDifficultyDistanceScale check isTransition first.
 * GetDifficultyDistanceScale reads the active package through the service provider, not a passed
 * package.
 */
using System;

/// <summary>
/// Names a sub-theme of the active package by theme and sub-theme index, or the transition (the
/// tunnels between themes).
/// </summary>
[Serializable]
public class EndlessThemeDescriptor
{
	public int themeIndex;
	public int subThemeIndex;
	public bool isTransition;
	/// <summary>
	/// Only stored here; IsEqualTo and ToString ignore it.
	/// </summary>
	public bool isRandom;

	public static EndlessThemeDescriptor CreateTheme(int pThemeIndex, int pSubThemeIndex, bool pIsRandom = false)
	{
		EndlessThemeDescriptor lDescriptor = new EndlessThemeDescriptor();
		lDescriptor.themeIndex = pThemeIndex;
		lDescriptor.subThemeIndex = pSubThemeIndex;
		lDescriptor.isRandom = pIsRandom;
		return lDescriptor;
	}

	public static EndlessThemeDescriptor CreateTransition()
	{
		EndlessThemeDescriptor lDescriptor = new EndlessThemeDescriptor();
		lDescriptor.isTransition = true;
		return lDescriptor;
	}

	public EndlessTheme GetTheme(EndlessThemePackage pPackage)
	{
		return pPackage.themes[themeIndex];
	}

	public EndlessSubTheme GetSubTheme(EndlessThemePackage pPackage)
	{
		return GetTheme(pPackage).subThemes[subThemeIndex];
	}

	public ResourceMan.Context GetThemeContext(EndlessThemePackage pPackage)
	{
		return isTransition ? pPackage.transition.themeContext : GetSubTheme(pPackage).themeContext;
	}

	/// <summary>
	/// Read from the active package; the transition counts distance unscaled.
	/// </summary>
	public float GetDifficultyDistanceScale()
	{
		if (isTransition)
		{
			return 1.0f;
		}
		return GetSubTheme(StaticTrackServiceProvider.Get().gameController.GetActiveThemePackage().endlessThemePackage).difficultyDistanceScale;
	}

	public bool IsEqualTo(EndlessThemeDescriptor pOther)
	{
		// Two transitions from CreateTransition compare equal because both have indices 0 and 0.
		return pOther != null && pOther.isTransition == isTransition && pOther.themeIndex == themeIndex && pOther.subThemeIndex == subThemeIndex;
	}

	public override string ToString()
	{
		return isTransition ? "Transition" : string.Format("Theme {0}.{1}", themeIndex, subThemeIndex);
	}
}

/*
 * Serializable holder of one resource context, which starts non-null.
 */
using System;

[Serializable]
public class BossThemePackageData
{
	public ResourceMan.Context themeContext = new ResourceMan.Context();
}

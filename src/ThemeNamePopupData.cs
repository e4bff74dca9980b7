using System;
using UnityEngine;

/// <summary>
/// How a sub-theme presents its name: banner image and the popup's colours.
/// </summary>
[Serializable]
public class ThemeNamePopupData
{
	[ResourceMan.ResManAsset("UI/Banners", ".png")]
	public string bannerImagePath;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;
	public Color tint = Color.white;
}

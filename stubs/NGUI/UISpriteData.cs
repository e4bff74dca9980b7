// Stand-in for NGUI's UISpriteData: one named sprite of an atlas.
using System;

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
}

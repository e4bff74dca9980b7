// Stand-in for NGUI's UIAtlas: the sprite sheet a UISprite draws from, looked up by sprite name.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (!string.IsNullOrEmpty(name))
		{
			for (int i = 0; i < mSprites.Count; i++)
			{
				if (mSprites[i] != null && mSprites[i].name == name)
				{
					return mSprites[i];
				}
			}
		}
		return null;
	}
}

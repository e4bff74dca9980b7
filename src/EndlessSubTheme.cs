using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One selectable look of a theme: theme contexts, name, effects, Curved World bends, difficulty
/// distance scale and the textures it swaps in.
/// </summary>
[Serializable]
public partial class EndlessSubTheme
{
	public string name;
	public string localisedNameId;
	public ResourceMan.Context themeContext = new ResourceMan.Context();
	public ResourceMan.Context themeContextAlt = new ResourceMan.Context();
	public string effectsName;
	public float maxCurvedWorldBendYZ;
	public float curvedWorldBendXZ;
	[Tooltip("Scales track lengths when counted as difficulty distance")]
	public float difficultyDistanceScale = 1.0f;
	public bool discountedThemeChange;
	public ThemeNamePopupData themeNamePopupData = new ThemeNamePopupData();

	[ResourceMan.ResManAsset("Textures", ".png")]
	public string[] textureReplacements = new string[0];

	[NonSerialized]
	private List<Texture2D> m_PresentTextures;

	/// <summary>
	/// Loads the replacement textures and keeps them referenced so they are not unloaded.
	/// </summary>
	public void PresentTextureReplacements()
	{
		if (m_PresentTextures != null)
		{
			return;
		}
		m_PresentTextures = new List<Texture2D>();
		for (int i = 0; i < textureReplacements.Length; ++i)
		{
			Texture2D lTexture = ResourceMan.ResMan.Instance.LoadObjectWithContext<Texture2D>(themeContext, textureReplacements[i]);
			if (lTexture != null)
			{
				m_PresentTextures.Add(lTexture);
			}
		}
	}

	/// <summary>
	/// The models are placeholders without materials, so applying only makes the textures present.
	/// </summary>
	public IEnumerator ApplyTextureReplacements(YieldTimer pTimer)
	{
		PresentTextureReplacements();
		if (pTimer.ShouldYield())
		{
			yield return null;
		}
	}

	public IEnumerator UnloadTextureReplacements(YieldTimer pTimer)
	{
		m_PresentTextures = null;
		if (pTimer.ShouldYield())
		{
			yield return null;
		}
	}
}

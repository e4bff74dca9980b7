/*
 * Reference-counts one texture loaded from Resources. The first RequestTexture loads it, later
 * requests only count, and ReturnTexture unloads it once the count drops back to zero. Each
 * request must be paired with one return.
 */
using System;
using UnityEngine;

[Serializable]
public class TextureResourceManager
{
	[SerializeField]
	private UITexture m_ScreenTexture;

	private string m_TexturePath;

	private Texture m_Texture;

	public int ReferenceCount { get; private set; }

	public TextureResourceManager(string lTexturePath)
	{
		m_TexturePath = lTexturePath;
		m_Texture = null;
	}

	public Texture RequestTexture()
	{
		if (ReferenceCount == 0)
		{
			m_Texture = (Resources.Load(m_TexturePath) as Texture);
		}
		ReferenceCount++;
		return m_Texture;
	}

	public void ReturnTexture(Texture lTexture)
	{
		ReferenceCount--;
		if (ReferenceCount == 0)
		{
			Resources.UnloadAsset(m_Texture);
			m_Texture = null;
		}
	}
}

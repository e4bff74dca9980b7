// Stand-in for NGUI's UITexture: keeps the texture and shader it draws with.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] private Texture mTexture;
	[SerializeField] private Shader mShader;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Shader shader
	{
		get { return mShader; }
		set { mShader = value; }
	}
}

// Stand-in for NGUI's UISprite: keeps its sprite name, atlas, fill amount and gradient.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] private string mSpriteName;
	// No sprite sheets here: kept out of scene data so the placeholder filler adds no atlas object.
	[System.NonSerialized] private UIAtlas mAtlas;
	[SerializeField] private float mFillAmount = 1f;

	public bool applyGradient = false;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

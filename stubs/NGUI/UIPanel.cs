// Stand-in for NGUI's UIPanel: keeps alpha, depth and the clipping region (offset and base rectangle).
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] private float mAlpha = 1f;
	[SerializeField] private int mDepth = 0;
	[SerializeField] private Vector2 mClipOffset = Vector2.zero;
	[SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>Centre (x, y) and size (z, w) of the clipped area, in the panel's space before the offset.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}

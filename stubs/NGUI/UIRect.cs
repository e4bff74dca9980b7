// Stand-in for NGUI's UIRect: the base of widgets and panels, with alpha and the four anchors.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	// Set by code only: as scene data the placeholder filler would give each anchor a target object.
	[NonSerialized] public AnchorPoint leftAnchor = new AnchorPoint();
	[NonSerialized] public AnchorPoint rightAnchor = new AnchorPoint(1f);
	[NonSerialized] public AnchorPoint bottomAnchor = new AnchorPoint();
	[NonSerialized] public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	public void UpdateAnchors()
	{
		if (isAnchored)
		{
			OnAnchor();
		}
	}

	protected virtual void OnAnchor()
	{
	}
}

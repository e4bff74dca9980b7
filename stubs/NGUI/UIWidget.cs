// Stand-in for NGUI's UIWidget: keeps colour, alpha, size and depth; anchors set its position and size.
using UnityEngine;

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	/// <summary>
	/// Width and height keep any value, zero or negative too, where NGUI's UIWidget raises them to
	/// minWidth and minHeight, also after anchoring.
	/// </summary>
	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Widgets are centred on their transform.</summary>
	public Vector3[] localCorners
	{
		get
		{
			float lX = mWidth * 0.5f;
			float lY = mHeight * 0.5f;
			return new Vector3[] { new Vector3(-lX, -lY, 0f), new Vector3(-lX, lY, 0f), new Vector3(lX, lY, 0f), new Vector3(lX, -lY, 0f) };
		}
	}

	protected override void OnAnchor()
	{
		Transform lParent = transform.parent;
		Vector3 lPos = transform.localPosition;
		float lLeft = AnchorEdge(leftAnchor, lParent, true, lPos.x - mWidth * 0.5f);
		float lRight = AnchorEdge(rightAnchor, lParent, true, lPos.x + mWidth * 0.5f);
		float lBottom = AnchorEdge(bottomAnchor, lParent, false, lPos.y - mHeight * 0.5f);
		float lTop = AnchorEdge(topAnchor, lParent, false, lPos.y + mHeight * 0.5f);
		transform.localPosition = new Vector3((lLeft + lRight) * 0.5f, (lBottom + lTop) * 0.5f, lPos.z);
		mWidth = Mathf.FloorToInt(lRight - lLeft + 0.5f);
		mHeight = Mathf.FloorToInt(lTop - lBottom + 0.5f);
	}

	/// <summary>The edge an anchor gives, in the parent's space: relative between the target's sides, plus absolute.</summary>
	private float AnchorEdge(AnchorPoint pAnchor, Transform pParent, bool pHorizontal, float pCurrent)
	{
		if (pAnchor.target == null)
		{
			return pCurrent;
		}
		UIWidget lTargetWidget = pAnchor.target.GetComponent<UIWidget>();
		// A target without a UIWidget, such as a UIPanel or a camera, counts as one point here;
		// NGUI anchors to the sides of a panel or camera.
		Vector3[] lCorners = lTargetWidget != null ? lTargetWidget.localCorners : new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
		Vector3 lMin = ToParentSpace(pAnchor.target, lCorners[0], pParent);
		Vector3 lMax = ToParentSpace(pAnchor.target, lCorners[2], pParent);
		float lFrom = pHorizontal ? lMin.x : lMin.y;
		float lTo = pHorizontal ? lMax.x : lMax.y;
		return lFrom + (lTo - lFrom) * pAnchor.relative + pAnchor.absolute;
	}

	private static Vector3 ToParentSpace(Transform pTarget, Vector3 pPoint, Transform pParent)
	{
		if (pTarget == pParent)
		{
			return pPoint;
		}
		Vector3 lWorld = pTarget.TransformPoint(pPoint);
		return pParent != null ? pParent.InverseTransformPoint(lWorld) : lWorld;
	}
}

// Stand-in for NGUI's UIGrid: lays its children out in fixed-size cells, in rows or columns, in order.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	protected virtual void Update()
	{
		RepositionIfAsked();
	}

	public override void Reposition()
	{
		mReposition = false;
		List<Transform> lList = GetChildList();
		int lX = 0;
		int lY = 0;
		for (int i = 0; i < lList.Count; i++)
		{
			Transform lChild = lList[i];
			float lDepth = lChild.localPosition.z;
			// Children jump to their cells; NGUI's UIGrid can spring them there when
			// animateSmoothly is set.
			lChild.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * lX, -cellHeight * lY, lDepth)
				: new Vector3(cellWidth * lY, -cellHeight * lX, lDepth);
			if (++lX >= maxPerLine && maxPerLine > 0)
			{
				lX = 0;
				lY++;
			}
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}
}

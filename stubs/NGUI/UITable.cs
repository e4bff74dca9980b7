// Stand-in for NGUI's UITable: lays its children out in columns, each cell as big as the widgets it holds.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public enum Direction
	{
		Down,
		Up,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;

	protected virtual void LateUpdate()
	{
		RepositionIfAsked();
	}

	/// <summary>Columns of the widest child in them, rows of the tallest; with no column count everything is one row.</summary>
	public override void Reposition()
	{
		mReposition = false;
		List<Transform> lList = GetChildList();
		int lColumns = columns > 0 ? columns : Mathf.Max(1, lList.Count);
		int lRows = (lList.Count + lColumns - 1) / lColumns;
		Bounds[] lBounds = new Bounds[lList.Count];
		float[] lWidths = new float[lColumns];
		float[] lHeights = new float[lRows];
		for (int i = 0; i < lList.Count; i++)
		{
			Bounds lB = NGUIMath.CalculateRelativeWidgetBounds(lList[i], !hideInactive);
			Vector3 lScale = lList[i].localScale;
			lB = new Bounds(Vector3.Scale(lB.center, lScale), Vector3.Scale(lB.size, lScale));
			lBounds[i] = lB;
			lWidths[i % lColumns] = Mathf.Max(lWidths[i % lColumns], lB.size.x);
			lHeights[i / lColumns] = Mathf.Max(lHeights[i / lColumns], lB.size.y);
		}
		float lXOffset = 0f;
		float lYOffset = 0f;
		for (int i = 0; i < lList.Count; i++)
		{
			int lColumn = i % lColumns;
			int lRow = i / lColumns;
			Bounds lB = lBounds[i];
			Vector3 lPos = lList[i].localPosition;
			lPos.x = lXOffset + padding.x + lB.extents.x - lB.center.x;
			float lY = lYOffset + padding.y + lB.extents.y;
			lPos.y = direction == Direction.Down ? -lY - lB.center.y : lY - lB.center.y;
			lList[i].localPosition = lPos;
			lXOffset += lWidths[lColumn] + padding.x * 2f;
			if (lColumn == lColumns - 1)
			{
				lXOffset = 0f;
				lYOffset += lHeights[lRow] + padding.y * 2f;
			}
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}
}

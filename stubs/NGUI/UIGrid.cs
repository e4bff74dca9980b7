// Stand-in for NGUI's UIGrid: lays its children out in fixed-size cells, in rows or columns, in order.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public OnReposition onReposition;

	private bool mReposition = false;

	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		if (mReposition)
		{
			Reposition();
		}
		enabled = false;
	}

	/// <summary>The children to lay out (active ones only when hideInactive), sorted as set.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> lList = NGUITools.GetLayoutChildren(transform, hideInactive);
		NGUITools.SortLayoutChildren(lList, (int)sorting);
		return lList;
	}

	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> lList = GetChildList();
		int lX = 0;
		int lY = 0;
		for (int i = 0; i < lList.Count; i++)
		{
			Transform lChild = lList[i];
			float lDepth = lChild.localPosition.z;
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

// Stand-in for NGUI's UIWidgetContainer, the base of UIGrid and UITable: their sorting, their children
// to lay out and a reposition asked for with repositionNow.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public OnReposition onReposition;

	protected bool mReposition = false;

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

	/// <summary>Repositions once if asked, from the layout's update.</summary>
	protected void RepositionIfAsked()
	{
		if (mReposition)
		{
			Reposition();
		}
		enabled = false;
	}

	/// <summary>The children to lay out (active ones only when hideInactive), sorted as set: by name,
	/// left to right or top to bottom.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> lList = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform lChild = transform.GetChild(i);
			if (!hideInactive || lChild.gameObject.activeSelf)
			{
				lList.Add(lChild);
			}
		}
		switch (sorting)
		{
		case Sorting.Alphabetic:
			lList.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			break;
		case Sorting.Horizontal:
			lList.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
			break;
		case Sorting.Vertical:
			lList.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
			break;
		}
		return lList;
	}

	public abstract void Reposition();
}

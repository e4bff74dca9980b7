// Stand-in for NGUI's UIDragDropItem: an item (or, with cloneOnDrag, a copy of it) that is picked up (StartDragging) and dropped back under its parent or onto a surface.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	/// <summary>A copy is dragged and this item stays where it is.</summary>
	public bool cloneOnDrag = false;

	protected Transform mTrans;
	protected Transform mParent;
	protected UIDragScrollView mDragScrollView;
	protected bool mDragging = false;

	private Vector3 mStartPosition;
	private UIDragDropItem mClone;

	protected virtual void Awake()
	{
		mTrans = transform;
		mDragScrollView = GetComponent<UIDragScrollView>();
	}

	public virtual void StartDragging()
	{
		if (!mDragging && mClone == null)
		{
			if (cloneOnDrag)
			{
				GameObject lClone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
				lClone.transform.localPosition = mTrans.localPosition;
				mClone = lClone.GetComponent<UIDragDropItem>();
				mClone.mDragging = true;
				mClone.OnDragDropStart();
				return;
			}
			mDragging = true;
			OnDragDropStart();
		}
	}

	/// <summary>Ends the drag over the given surface (null when released over nothing).</summary>
	public virtual void StopDragging(GameObject surface)
	{
		// The copy this item handed the drag to is the one released.
		if (mClone != null)
		{
			UIDragDropItem lClone = mClone;
			mClone = null;
			lClone.StopDragging(surface);
			return;
		}
		if (mDragging)
		{
			mDragging = false;
			OnDragDropRelease(surface);
		}
	}

	protected virtual void OnDragDropStart()
	{
		if (mTrans == null)
		{
			mTrans = transform;
		}
		if (mDragScrollView != null)
		{
			mDragScrollView.enabled = false;
		}
		mParent = mTrans.parent;
		mStartPosition = mTrans.localPosition;
	}

	/// <summary>Returns the item to where it was picked up and lets its grid or table lay it out again.</summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (cloneOnDrag)
		{
			Destroy(gameObject);
			return;
		}
		if (mDragScrollView != null)
		{
			mDragScrollView.enabled = true;
		}
		mTrans.parent = mParent;
		mTrans.localPosition = mStartPosition;
		UITable lTable = mParent != null ? mParent.GetComponent<UITable>() : null;
		if (lTable != null)
		{
			lTable.repositionNow = true;
		}
		UIGrid lGrid = mParent != null ? mParent.GetComponent<UIGrid>() : null;
		if (lGrid != null)
		{
			lGrid.repositionNow = true;
		}
	}
}

// Stand-in for NGUI's UIDragDropItem: an item that is picked up (StartDragging) and dropped back under its parent or onto a surface.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	protected Transform mParent;
	protected UIDragScrollView mDragScrollView;
	protected bool mDragging = false;

	private Vector3 mStartPosition;

	protected virtual void Awake()
	{
		mTrans = transform;
		mDragScrollView = GetComponent<UIDragScrollView>();
	}

	public virtual void StartDragging()
	{
		if (!mDragging)
		{
			mDragging = true;
			OnDragDropStart();
		}
	}

	/// <summary>Ends the drag over the given surface (null when released over nothing).</summary>
	public virtual void StopDragging(GameObject surface)
	{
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

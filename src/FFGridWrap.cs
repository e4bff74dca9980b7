/*
 * Arranges the active children in a horizontal row and wires them to the parent scroll view,
 * centring through a UICenterOnChild that is added on first use if missing.
 */
using UnityEngine;

/// <summary>
/// Horizontal row of items itemSize apart inside a scroll view that centres on an item.
/// </summary>
public class FFGridWrap : MonoBehaviour
{
	public int itemSize = 100;

	public void ResetPosition()
	{
		UIScrollView lScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (lScrollView != null)
		{
			lScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Lays the active children out in order, itemSize apart.
	/// </summary>
	public void Init()
	{
		// Only active children advance lIndex, so hidden ones leave no gap: with active, inactive
		// and active children, the two active ones land at x = 0 and x = 100 at the default
		// itemSize.
		int lIndex = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform lChild = transform.GetChild(i);
			if (lChild.gameObject.activeSelf)
			{
				lChild.localPosition = new Vector3(lIndex * itemSize, 0f, 0f);
				lIndex++;
			}
		}
	}

	public void CenterOnChildCallback(SpringPanel.OnFinished pOnFinished, UICenterOnChild.OnCenterCallback pOnCenter)
	{
		UICenterOnChild lCenter = GetCenterOnChild();
		// These assignments replace any callbacks set before instead of adding to them.
		lCenter.onFinished = pOnFinished;
		lCenter.onCenter = pOnCenter;
	}

	public void DragCallback(UIScrollView.OnDragNotification pOnDragStarted, UIScrollView.OnDragNotification pOnDragFinished)
	{
		UIScrollView lScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		// With no parent scroll view, both callbacks are dropped.
		if (lScrollView != null)
		{
			lScrollView.onDragStarted = pOnDragStarted;
			lScrollView.onDragFinished = pOnDragFinished;
		}
	}

	public void CenterOnChild(Transform pChild)
	{
		GetCenterOnChild().CenterOn(pChild);
	}

	private UICenterOnChild GetCenterOnChild()
	{
		UICenterOnChild lCenter = GetComponent<UICenterOnChild>();
		if (lCenter == null)
		{
			lCenter = gameObject.AddComponent<UICenterOnChild>();
		}
		return lCenter;
	}
}

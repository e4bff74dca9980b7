using UnityEngine;

/// <summary>
/// Companion of a grid or table inside a scroll view: puts the view back to its start when the
/// list is rebuilt, and can slide a new list's items in.
/// </summary>
public class FFGrid : MonoBehaviour
{
	public bool m_SlideInOnInit;

	public void ResetPosition()
	{
		UIScrollView lScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (lScrollView != null)
		{
			lScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Called once a new list is in place; with m_SlideInOnInit its items play their tweens from
	/// the start.
	/// </summary>
	public void NewList()
	{
		if (!m_SlideInOnInit)
		{
			return;
		}
		UITweener[] lTweens = GetComponentsInChildren<UITweener>();
		for (int i = 0; i < lTweens.Length; i++)
		{
			lTweens[i].ResetToBeginning();
			lTweens[i].PlayForward();
		}
	}
}

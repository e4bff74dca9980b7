// Stand-in for NGUI's UICenterOnChild: springs the scroll view's panel so that a child sits in the middle of the clipped area.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	private bool mStarted = false;

	private void Start()
	{
		mStarted = true;
		Recenter();
	}

	private void OnEnable()
	{
		if (mStarted)
		{
			Recenter();
		}
	}

	/// <summary>Centres on the active child nearest to the middle of the clipped area.</summary>
	public void Recenter()
	{
		UIPanel lPanel = FindPanel();
		if (lPanel == null)
		{
			return;
		}
		Vector3 lCenter = lPanel.transform.TransformPoint(PanelCenter(lPanel));
		Transform lClosest = null;
		float lMin = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform lChild = transform.GetChild(i);
			if (!lChild.gameObject.activeInHierarchy)
			{
				continue;
			}
			float lDistance = (lChild.position - lCenter).sqrMagnitude;
			if (lDistance < lMin)
			{
				lMin = lDistance;
				lClosest = lChild;
			}
		}
		if (lClosest != null)
		{
			CenterOn(lClosest);
		}
	}

	public void CenterOn(Transform target)
	{
		UIScrollView lScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel lPanel = FindPanel();
		if (lPanel == null || target == null)
		{
			return;
		}
		Transform lPanelTransform = lPanel.transform;
		Vector3 lOffset = lPanelTransform.InverseTransformPoint(target.position) - PanelCenter(lPanel);
		if (lScrollView != null && !lScrollView.canMoveHorizontally)
		{
			lOffset.x = 0f;
		}
		if (lScrollView != null && !lScrollView.canMoveVertically)
		{
			lOffset.y = 0f;
		}
		lOffset.z = 0f;
		// Reads onFinished when the spring arrives, so a handler added right after this call still runs.
		SpringPanel.Begin(lPanel.gameObject, lPanelTransform.localPosition - lOffset, springStrength).onFinished = SpringFinished;
		if (onCenter != null)
		{
			onCenter(target.gameObject);
		}
	}

	private void SpringFinished()
	{
		if (onFinished != null)
		{
			onFinished();
		}
	}

	private UIPanel FindPanel()
	{
		UIScrollView lScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		return lScrollView != null ? lScrollView.panel : NGUITools.FindInParents<UIPanel>(gameObject);
	}

	private static Vector3 PanelCenter(UIPanel pPanel)
	{
		Vector4 lRegion = pPanel.baseClipRegion;
		return new Vector3(lRegion.x + pPanel.clipOffset.x, lRegion.y + pPanel.clipOffset.y, 0f);
	}
}

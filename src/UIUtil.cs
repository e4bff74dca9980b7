using UnityEngine;

/// <summary>
/// NGUI helpers: layers, widget and panel depths, tweens.
/// </summary>
public static class UIUtil
{
	/// <summary>
	/// An integer shown on screen that counts up to its target over a fixed time.
	/// </summary>
	public class TimedIntScoreUpdate
	{
		private float m_Duration;
		private int m_StartValue;
		private int m_Value;

		public TimedIntScoreUpdate(float pDuration, int pStartValue)
		{
			m_Duration = pDuration;
			m_StartValue = pStartValue;
			Reset();
		}

		public void Reset()
		{
			m_Value = m_StartValue;
		}
	}

	public static void SetLayerRecursive(this GameObject pObject, int pLayer)
	{
		pObject.layer = pLayer;
		Transform lTransform = pObject.transform;
		for (int i = 0; i < lTransform.childCount; i++)
		{
			SetLayerRecursive(lTransform.GetChild(i).gameObject, pLayer);
		}
	}

	/// <summary>
	/// Draws pWidget pOffset above the nearest widget among its parents.
	/// </summary>
	public static void SetDepthFromParent(UIWidget pWidget, int pOffset)
	{
		Transform lParent = pWidget.transform.parent;
		UIWidget lParentWidget = lParent != null ? NGUITools.FindInParents<UIWidget>(lParent.gameObject) : null;
		pWidget.depth = (lParentWidget != null ? lParentWidget.depth : 0) + pOffset;
	}

	/// <summary>
	/// Moves the depth of every panel on pRoot and below it by pDelta.
	/// </summary>
	public static void SetDepthRecursiveOnPanels(GameObject pRoot, int pDelta)
	{
		UIPanel[] lPanels = pRoot.GetComponentsInChildren<UIPanel>(true);
		for (int i = 0; i < lPanels.Length; i++)
		{
			lPanels[i].depth += pDelta;
		}
	}

	public static void DisableAllTweens(GameObject pObject)
	{
		UITweener[] lTweens = pObject.GetComponentsInChildren<UITweener>(true);
		for (int i = 0; i < lTweens.Length; i++)
		{
			lTweens[i].enabled = false;
		}
	}
}

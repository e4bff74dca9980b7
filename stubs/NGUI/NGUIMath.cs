// Stand-in for NGUI's NGUIMath: widget bounds, spring interpolation and placing a UI object over a world point.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Bounds of the widgets under the transform, in its own space (empty at the origin when there are none).</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		UIWidget[] lWidgets = trans.GetComponentsInChildren<UIWidget>(considerInactive);
		bool lAny = false;
		Bounds lBounds = new Bounds(Vector3.zero, Vector3.zero);
		for (int i = 0; i < lWidgets.Length; i++)
		{
			UIWidget lWidget = lWidgets[i];
			if (!considerInactive && !lWidget.enabled)
			{
				continue;
			}
			Vector3[] lCorners = lWidget.localCorners;
			for (int j = 0; j < lCorners.Length; j++)
			{
				Vector3 lPoint = trans.InverseTransformPoint(lWidget.transform.TransformPoint(lCorners[j]));
				if (lAny)
				{
					lBounds.Encapsulate(lPoint);
				}
				else
				{
					lBounds = new Bounds(lPoint, Vector3.zero);
					lAny = true;
				}
			}
		}
		return lBounds;
	}

	/// <summary>How far a spring of this strength closes the gap in deltaTime seconds (0..1), stepped per millisecond.</summary>
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		int lMilliseconds = Mathf.RoundToInt(deltaTime * 1000f);
		return 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), lMilliseconds);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	/// <summary>Moves the UI object so that it shows over worldPos as seen by worldCam, through the camera that draws its layer.</summary>
	public static void OverlayPosition(this Transform trans, Vector3 worldPos, Camera worldCam)
	{
		Camera lUICamera = NGUITools.FindCameraForLayer(trans.gameObject.layer);
		if (lUICamera == null || worldCam == null)
		{
			return;
		}
		Vector3 lViewport = worldCam.WorldToViewportPoint(worldPos);
		Vector3 lWorld = lUICamera.ViewportToWorldPoint(lViewport);
		Transform lParent = trans.parent;
		trans.localPosition = lParent != null ? lParent.InverseTransformPoint(lWorld) : lWorld;
	}
}

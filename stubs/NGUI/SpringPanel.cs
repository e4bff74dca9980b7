// Stand-in for NGUI's SpringPanel: springs a panel's transform to a target position, keeping the clipped area in place.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	private void Update()
	{
		Transform lTransform = transform;
		Vector3 lBefore = lTransform.localPosition;
		Vector3 lAfter = NGUIMath.SpringLerp(lBefore, target, strength, Time.unscaledDeltaTime);
		bool lArrived = false;
		if ((lAfter - target).sqrMagnitude < 0.01f)
		{
			lAfter = target;
			enabled = false;
			lArrived = true;
		}
		lTransform.localPosition = lAfter;
		// Only the panel's clip offset follows the move here; NGUI's SpringPanel also refreshes
		// the scroll view's scrollbars.
		UIPanel lPanel = GetComponent<UIPanel>();
		if (lPanel != null)
		{
			Vector3 lOffset = lAfter - lBefore;
			lPanel.clipOffset = new Vector2(lPanel.clipOffset.x - lOffset.x, lPanel.clipOffset.y - lOffset.y);
		}
		if (lArrived && onFinished != null)
		{
			onFinished();
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel lSpring = go.GetComponent<SpringPanel>();
		if (lSpring == null)
		{
			lSpring = go.AddComponent<SpringPanel>();
		}
		lSpring.target = pos;
		lSpring.strength = strength;
		lSpring.onFinished = null;
		lSpring.enabled = true;
		return lSpring;
	}
}

// Stand-in for NGUI's UIScrollView: the scrolled panel; ResetPosition puts it back where it started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	private bool mHasStart = false;
	private Vector3 mStartPosition;
	private Vector2 mStartClipOffset;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public bool canMoveHorizontally
	{
		get { return movement != Movement.Vertical; }
	}

	public bool canMoveVertically
	{
		get { return movement != Movement.Horizontal; }
	}

	private void Awake()
	{
		RecordStart();
	}

	private void RecordStart()
	{
		if (mHasStart)
		{
			return;
		}
		mHasStart = true;
		mStartPosition = transform.localPosition;
		UIPanel lPanel = panel;
		mStartClipOffset = lPanel != null ? lPanel.clipOffset : Vector2.zero;
	}

	/// <summary>Stops any spring and returns the panel to its starting position and clip offset.</summary>
	public void ResetPosition()
	{
		RecordStart();
		SpringPanel lSpring = GetComponent<SpringPanel>();
		if (lSpring != null)
		{
			lSpring.enabled = false;
		}
		transform.localPosition = mStartPosition;
		UIPanel lPanel = panel;
		if (lPanel != null)
		{
			lPanel.clipOffset = mStartClipOffset;
		}
	}
}

// Stand-in for NGUI's UIButtonColor: keeps the button state and tints the widget on its object with that state's colour.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	private State mState = State.Normal;
	private bool mHasDefault = false;
	private Color mDefaultColor;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>
	/// Colours are set at once; NGUI's UIButtonColor tweens to them over its duration unless
	/// instant is set.
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		UIWidget lWidget = GetComponent<UIWidget>();
		if (lWidget != null)
		{
			if (!mHasDefault)
			{
				mDefaultColor = lWidget.color;
				mHasDefault = true;
			}
			switch (state)
			{
			case State.Hover:
				lWidget.color = hover;
				break;
			case State.Pressed:
				lWidget.color = pressed;
				break;
			case State.Disabled:
				lWidget.color = disabledColor;
				break;
			default:
				lWidget.color = mDefaultColor;
				break;
			}
		}
		mState = state;
	}
}

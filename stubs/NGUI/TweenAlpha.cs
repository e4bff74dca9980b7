// Stand-in for NGUI's TweenAlpha: tweens the alpha of the UIRect (widget or panel) on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private UIRect mRect;

	private UIRect rect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null)
				{
					// Only a UIRect is looked for; NGUI's TweenAlpha can also fade a
					// SpriteRenderer, a light or the object's material.
					mRect = GetComponentInChildren<UIRect>();
				}
			}
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : 1f; }
		set
		{
			if (rect != null)
			{
				rect.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha lTween = UITweener.Begin<TweenAlpha>(go, duration);
		lTween.from = lTween.value;
		lTween.to = alpha;
		if (duration <= 0f)
		{
			lTween.Sample(1f, true);
			lTween.enabled = false;
		}
		return lTween;
	}
}

// Stand-in for NGUI's UITweener: runs a 0..1 factor on the player loop over duration after delay, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool mStarted = false;
	private float mStartTime = 0f;
	private float mDuration = 0f;
	private float mAmountPerDelta = 1000f;
	private float mFactor = 0f;
	private List<EventDelegate> mTemp = null;

	/// <summary>Factor change per second; its sign is the direction of play.</summary>
	public float amountPerDelta
	{
		get
		{
			if (duration == 0f)
			{
				return 1000f;
			}
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	protected virtual void Start()
	{
		Update();
	}

	/// <summary>
	/// Steps only in Update, while NGUI's UITweener can step in FixedUpdate instead when
	/// useFixedUpdate is set.
	/// </summary>
	protected void Update()
	{
		float lDelta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float lTime = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted)
		{
			lDelta = 0f;
			mStarted = true;
			mStartTime = lTime + delay;
		}
		if (lTime < mStartTime)
		{
			return;
		}
		mFactor += (duration == 0f) ? 1f : amountPerDelta * lDelta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finish();
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Runs onFinished with current set; delegates that are not one-shot stay for the next play.</summary>
	private void Finish()
	{
		// Only onFinished runs; NGUI also sends callWhenFinished to an eventReceiver, which this
		// stub does not have.
		if (current == this)
		{
			return;
		}
		UITweener lBefore = current;
		current = this;
		if (onFinished != null)
		{
			mTemp = onFinished;
			onFinished = new List<EventDelegate>();
			EventDelegate.Execute(mTemp);
			for (int i = 0; i < mTemp.Count; i++)
			{
				EventDelegate lDelegate = mTemp[i];
				if (lDelegate != null && !lDelegate.oneShot)
				{
					EventDelegate.Add(onFinished, lDelegate);
				}
			}
			mTemp = null;
		}
		current = lBefore;
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void AddOnFinished(EventDelegate del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		if (onFinished != null)
		{
			onFinished.Remove(del);
		}
		if (mTemp != null)
		{
			mTemp.Remove(del);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float lValue = Mathf.Clamp01(factor);
		// No steeperCurves here: NGUI can make the ease-in, ease-out and ease-in-out curves
		// steeper, while this stub always uses the plain ones.
		switch (method)
		{
		case Method.EaseIn:
			lValue = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - lValue));
			break;
		case Method.EaseOut:
			lValue = Mathf.Sin(0.5f * Mathf.PI * lValue);
			break;
		case Method.EaseInOut:
			lValue = lValue - Mathf.Sin(lValue * Mathf.PI * 2f) / (Mathf.PI * 2f);
			break;
		case Method.BounceIn:
			lValue = BounceLogic(lValue);
			break;
		case Method.BounceOut:
			lValue = 1f - BounceLogic(1f - lValue);
			break;
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(lValue) : lValue, isFinished);
	}

	private static float BounceLogic(float pValue)
	{
		if (pValue < 0.363636f)
		{
			return 7.5685f * pValue * pValue;
		}
		if (pValue < 0.727272f)
		{
			pValue -= 0.545454f;
			return 7.5625f * pValue * pValue + 0.75f;
		}
		if (pValue < 0.90909f)
		{
			pValue -= 0.818181f;
			return 7.5625f * pValue * pValue + 0.9375f;
		}
		pValue -= 0.9545454f;
		return 7.5625f * pValue * pValue + 0.984375f;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Sets the direction, enables the tween (restarting its delay if it was off) and advances it once.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
		{
			mAmountPerDelta = -mAmountPerDelta;
		}
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	/// <summary>Rewinds to the start of the current direction and shows that value.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = (amountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Adds (or reuses) the tween on the object and starts it afresh, forward, once.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		// Found by type alone; NGUI skips tweens that belong to a tweenGroup and picks or adds one
		// that does not.
		T lTween = go.GetComponent<T>();
		if (lTween == null)
		{
			lTween = go.AddComponent<T>();
		}
		lTween.mStarted = false;
		lTween.mFactor = 0f;
		lTween.duration = duration;
		lTween.mDuration = duration;
		lTween.delay = 0f;
		lTween.mAmountPerDelta = duration > 0f ? Mathf.Abs(1f / duration) : 1000f;
		lTween.style = Style.Once;
		lTween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
		lTween.onFinished.Clear();
		lTween.enabled = true;
		return lTween;
	}
}

// Stand-in for NGUI's TweenRotation: tweens the local rotation of its object between two sets of Euler angles.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(from * (1f - factor) + to * factor);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation lTween = UITweener.Begin<TweenRotation>(go, duration);
		lTween.from = lTween.value.eulerAngles;
		lTween.to = rot.eulerAngles;
		if (duration <= 0f)
		{
			lTween.Sample(1f, true);
			lTween.enabled = false;
		}
		return lTween;
	}
}

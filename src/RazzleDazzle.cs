/*
 * Plays sparkles over an object. A state machine cycles through wait, fade-in and fade-out, and
 * each fade-in picks a random sparkle and plays its alpha, rotation and scale tweens. OnEnable
 * hides all sparkles and starts with a wait drawn from the start range; later waits are drawn from
 * minTime to maxTime. SetActive separately drives this object's scale tween and the parent button.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class RazzleDazzle : MonoBehaviour
{
    public List<UISprite> m_sparkles;
	public float m_StartMinTime=2.0f;
	public float m_StartMaxTime=5.0f;
	public float minTime=2.0f;
	public float maxTime=5.0f;
	
	private enum EState
	{
		kWait=0,
		kFadeIn,
		kFadeOut,
		Count
	};
	private EState _state=EState.kWait;
	private float _stateTimeRemain=0.0f;
	private UISprite _currentSparkle=null;



    public void OnStart()
    {
        ResetRazzleDazzle();
    }

    public void ResetRazzleDazzle()
    {
		foreach(UISprite sparkle in m_sparkles)
		{
			sparkle.alpha=0.0f;
		}
    }
	
	public void OnEnable()
	{
		_stateTimeRemain = UnityEngine.Random.Range(m_StartMinTime,m_StartMaxTime);
		_state = EState.kWait;
		foreach(UISprite sparkle in m_sparkles)
		{
            UIUtil.DisableAllTweens(sparkle.gameObject);
			sparkle.alpha=0.0f;
		}
	}

	void Update()
	{
		_stateTimeRemain -= Time.fixedDeltaTime;
		if(_stateTimeRemain<=0.0f)
		{
			//next
			EState nextState = _state+1;
			if(nextState==EState.Count)
			{
				nextState=EState.kWait;
			}
			SetState(nextState);
		}
	}

	public void SetActiveTrueCallback()
	{
		SetActive(true);
	}

	public void SetActive(bool pActive)
	{
		TweenScale tween = GetComponent<TweenScale>();
		tween.ResetToBeginning();
        tween.enabled = pActive;
        UIButton parentButton = GetComponentInParent<UIButton>();
        // The parent button is disabled while the effect is active and enabled again when it
        // stops.
        if (parentButton)
            parentButton.enabled = !pActive;
    }
	
	private void SetState(EState eState)
	{
		switch(eState)
		{
		case EState.kWait:
			_stateTimeRemain = UnityEngine.Random.Range(minTime,maxTime);
			break;
		case EState.kFadeIn:
			_currentSparkle =m_sparkles[UnityEngine.Random.Range(0,m_sparkles.Count)];
			TweenAlpha tweenAlpha=_currentSparkle.GetComponent<TweenAlpha>();
			if(tweenAlpha==null)
			{
				UnityEngine.Debug.LogError(string.Format("Missing alpha tween on object {0} in {1}",_currentSparkle.name,name));
			}
			else
			{
				tweenAlpha.ResetToBeginning();
				tweenAlpha.PlayForward();
			}
			TweenRotation tweenRot=_currentSparkle.GetComponent<TweenRotation>();
			tweenRot.ResetToBeginning();
			tweenRot.PlayForward();
			TweenScale tweenScale=_currentSparkle.GetComponent<TweenScale>();
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();

			
			// Fade-out begins this long after fade-in starts so that it ends with the rotation: a
			// 2 s rotation and a 0.5 s alpha tween give 1.5 s here, followed by 0.5 s of fade-out.
			_stateTimeRemain = tweenRot.duration - tweenAlpha.duration;
			break;
		case EState.kFadeOut:
			TweenAlpha tweenFadeOut=_currentSparkle.GetComponent<TweenAlpha>();
			tweenFadeOut.PlayReverse();
			_stateTimeRemain = tweenFadeOut.duration;
			break;
		}
		_state = eState;
	}
}

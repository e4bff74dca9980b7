/*
 * Shows one toast in one of three layouts, daily word, progress bar or plain message, and times
 * how long it stays up. Set picks the layout and fills its widgets. Show plays the in-sound and
 * starts a two-second countdown, after which Update plays the slide in reverse and the out-sound.
 * The state moves from Inactive to In to Out, and ToastAnimComplete returns it to Inactive;
 * ToastManager uses isAnimatingOut to tell the slide-out's finish from the slide-in's.
 */
using System;
using UnityEngine;

public class Toaster : MonoBehaviour
{

  [HeaderAttribute("Message Mode")]
  public GameObject p_messageObject;

  public UILabel p_messageMessage;

  public UILabel p_messageCenter;

  public UISprite p_messageIcon;

  public UITexture p_messageTexture;

  [HeaderAttribute("Progress Mode")]
  public GameObject p_progressObject;

  public UILabel p_progressMessage;

  public UISprite p_progressIcon;

  public UITexture p_progressTexture;

  public ClippedProgressBar p_progressBar;

  public UILabel p_progressText;

  [HeaderAttribute("Daily Mode")]
  public GameObject p_dailyObject;

  public UILabel p_dailyFore;

  public UILabel p_dailyBack;

  private Toaster.ToastState _state = Toaster.ToastState.Inactive;

  private float _timeRemain;

  private ToastMessageData _activeData;

  public void Set(ToastMessageData pData)
  {
    if (pData.layout == ToastMessageData.LayoutType.Daily)
    {
      p_messageObject.SetActive(false);
      p_progressObject.SetActive(false);
      p_dailyObject.SetActive(true);
      p_dailyFore.text = pData.message;
      p_dailyBack.text = pData.rewardDesc;
    }
    else
    {
      p_dailyObject.SetActive(false);
      bool showProgress = pData.total > 0;
      p_messageObject.SetActive(!showProgress);
      p_progressObject.SetActive(showProgress);
      // Clears the previous toast's icon and texture so they do not carry over, since hasIcon reads
      // them.
      p_messageIcon.spriteName = null;
      p_messageTexture.mainTexture = null;
      if (showProgress)
      {
        p_progressMessage.text = pData.message;

        SingletonMonoBehaviour<UI>.Instance.SetSprite(p_progressIcon, pData.rewardSprite);
        p_progressText.text = pData.amount.ToString() + "/" + pData.total.ToString();
        // The float cast avoids integer division, so 3 of 10 gives 0.3 instead of 0.
        p_progressBar.value = (float) pData.amount / pData.total;
      }
      else
      {
        p_messageMessage.text = pData.message;
        p_messageCenter.text = pData.message;

        // if the sprite is bad, clear it
       if (!SingletonMonoBehaviour<UI>.Instance.SetSprite(p_messageIcon, pData.rewardSprite))
          pData.rewardSprite = null;

        p_messageTexture.mainTexture = pData.rewardTexture;
        // With an icon or texture the message uses the side label; without one it uses the centred
        // label.
        bool hasIcon = p_messageIcon.spriteName != null || p_messageTexture.mainTexture != null;
        p_messageMessage.gameObject.SetActive(hasIcon);
        p_messageCenter.gameObject.SetActive(!hasIcon);
      }
    }
    _activeData = pData;
  }

  internal void Show()
  {
    if (_activeData.rewardSoundIn != null)
      _activeData.rewardSoundIn.PlayClip();
    _state = Toaster.ToastState.In;
    _timeRemain = 2f;
  }

  public void Update()
  {
    if (_state != Toaster.ToastState.In)
      return;
    // Unscaled time keeps the countdown running even when the time scale is zero.
    _timeRemain -= Time.unscaledDeltaTime;

    if (_timeRemain > 0f)
      return;
    _state = Toaster.ToastState.Out;
    GetComponentInChildren<TweenPosition>().PlayReverse();
    if (_activeData.rewardSoundOut == null)
      return;
    _activeData.rewardSoundOut.PlayClip();
  }

  public void ToastAnimComplete()
  {
    // Acts only during Out, so a completion reported during the slide-in leaves the state
    // unchanged.
    if (_state != Toaster.ToastState.Out) return;
    _state = Toaster.ToastState.Inactive;
  }

  internal bool isAnimatingOut()
  {
    // Inactive also counts, so the manager still finishes a toast whose state has already returned
    // to Inactive.
    return _state == Toaster.ToastState.Out || _state == Toaster.ToastState.Inactive;
  }

  private enum ToastState
  {
    Inactive,
    In,
    Out,
  }
}

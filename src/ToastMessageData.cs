/*
 * Carries the content of one toast from the code that queues it to Toaster.Set: text, icon sprite
 * or texture, progress counts, sounds and a completion callback. The constructor copies the
 * manager's default in and out sounds when a ToastManager exists. The static factories fill in the
 * fields for a plain message, a daily word or a store item.
 */
using System;
using EvneDor.Store.Core;
using UnityEngine;

public class ToastMessageData
{
  public ToastMessageData.LayoutType layout;
  public string message;
  public string rewardDesc;
  public string rewardSprite;
  /// <summary>
  /// A total above zero switches the Toaster to its progress layout; amount 3 with total 10 shows
  /// "3/10" and a bar at 0.3.
  /// </summary>
  public int total;
  public int amount;
  public AudioPoolClip rewardSoundIn;
  public AudioPoolClip rewardSoundOut;
  public Texture2D rewardTexture;
  public Action onComplete;

  public ToastMessageData()
  {
    bool flag = SingletonMonoBehaviour<ToastManager>.Instance != null;
    if (!flag)
      return;
    rewardSoundIn = SingletonMonoBehaviour<ToastManager>.Instance.m_toastIn;
    rewardSoundOut = SingletonMonoBehaviour<ToastManager>.Instance.m_toastOut;
  }

  public static ToastMessageData CreateMessage(string pMessage, string pRewardSprite = null, Texture2D pRewardTexture = null, AudioPoolClip pSoundClip = null, Action pOnComplete = null, int pTotal = 0, int pAmount = 0)
  {
    // A null pSoundClip falls back to the manager's m_toastIn, while the out sound keeps the
    // constructor's default.
    return new ToastMessageData() { message = pMessage, rewardSprite = pRewardSprite, rewardTexture = pRewardTexture, rewardSoundIn = pSoundClip == null ? SingletonMonoBehaviour<ToastManager>.Instance.m_toastIn : pSoundClip, onComplete = pOnComplete, total = pTotal, amount = pAmount };
  }

  public static ToastMessageData CreateDailyWord(string pCodeWord, string pRawWord, Action pOnComplete = null, AudioPoolClip pSound = null)
  {
    // Assigning pSound replaces the constructor's default, so a daily word plays no in-sound
    // unless one is passed. Message goes on the front label and rewardDesc on the back label.
    return new ToastMessageData() { layout = ToastMessageData.LayoutType.Daily, message = pCodeWord, rewardDesc = pRawWord, onComplete = pOnComplete, rewardSoundIn = pSound, total = 0 };
  }

  public static ToastMessageData CreateStoreItem(string pMessage, StoreItem pItem, Action pOnComplete = null)
  {
    var sf = StoreManager.Instance.GetStoreFrontByItemId(pItem.ItemId);
    // The item's generic sprite becomes the icon, and total 0 keeps the plain message layout.
    var spriteName = pItem.GetGenericItemSpriteName();

    return new ToastMessageData()
    {
      layout = ToastMessageData.LayoutType.Auto,
      message = pMessage,
      rewardDesc = null,
      rewardSprite = spriteName,
      rewardTexture = null,
      onComplete = pOnComplete,
      total = 0
    };
  }

  public enum LayoutType
  {
    Auto,
    Daily,
  }
}

/*
 * Queues toast messages and shows them one at a time on a single toast panel that Start fetches
 * from the UI. Each frame, Update takes the oldest queued message, but only when no toast is
 * active, the game is neither loading nor paused, and the controller is in the main menu, endless
 * or result state. ShowToast fills the Toaster, starts its slide-in tween and marks the toast
 * active. The tween's finish event comes back through ToastInstance to ToastAnimFinished, which
 * hides the panel, clears the active state and runs the message's completion callback. Start
 * replaces the queue with a new list, so anything queued before it is dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToastManager : SingletonMonoBehaviour<ToastManager>
{
  [HeaderAttribute("~Setup~")]
  public GameObject m_gameToastPrefab;

  [HeaderAttribute("~Sound~")]
  public AudioPoolClip m_toastIn;

  public AudioPoolClip m_toastOut;

  [HeaderAttribute("~Internal~")]
  [SerializeField]
  private List<ToastMessageData> m_messageQueue;

  [SerializeField]
  private ToastManager.eToastType m_activeType;

  private ToastMessageData m_activeData;

  private Action m_activeCallback;

  [HideInInspector]
  public ToastManager.ToastInstance m_ToastInstance;

  public float m_visibleTime = 3f;

  public void Start()
  {
    UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel("ToastMessage");
    m_ToastInstance = new ToastManager.ToastInstance(panel.gameObject, new EventDelegate.Callback(this.ToastAnimFinished));
    m_messageQueue = new List<ToastMessageData>();
    m_activeType = ToastManager.eToastType.None;
  }

  public void QueueToast(ToastMessageData pData)
  {
    m_messageQueue.Add(pData);
  }

  public void Update()
  {
    if (SingletonMonoBehaviour<GameController>.Instance.isLoading)
      return;

    if (UISingletonScreen<PauseMenu>.Instance != null && UISingletonScreen<PauseMenu>.Instance.IsScreenActive)
      return;

    switch (SingletonMonoBehaviour<GameController>.Instance.state)
    {
      case GameController.State.MainMenu:
      case GameController.State.Endless:
      case GameController.State.Result:
        // Holds toasts back until gameStateAge reaches 1, so a toast does not appear at the very
        // start of a state.
        if (SingletonMonoBehaviour<GameController>.Instance.gameStateAge < 1f)
          return;
        break;
      default:
        return;
    }
    // Only one toast shows at a time, because m_activeType stays set from ShowToast until
    // ToastAnimFinished puts it back to None.
    if (m_activeType != ToastManager.eToastType.None || m_messageQueue.Count <= 0)
      return;
    ToastMessageData pData = m_messageQueue[0];
    m_messageQueue.RemoveAt(0);
    this.ShowToast(pData);
  }

  private void ShowToast(ToastMessageData data)
  {
    // Every toast shown here is marked Frontend, which only matters for being different from None.
    ToastManager.eToastType pType = ToastManager.eToastType.Frontend;
    ToastManager.ToastInstance toastInstance = GetActiveToast();
    Toaster toast = toastInstance.m_Toast;
    toast.Set(data);
    m_activeCallback = data.onComplete;
    m_activeType = pType;
    m_activeData = data;
    toast.Show();
    UITweener tween = toastInstance.m_Tween;
    tween.PlayForward();
    // Setting the direction first and then resetting makes the slide-in replay from its start
    // instead of from wherever the last reverse left the tween.
    tween.ResetToBeginning();
    toastInstance.m_Root.SetActive(true);
  }

  private ToastManager.ToastInstance GetActiveToast()
  {
    return m_ToastInstance;
  }

  private void ToastAnimFinished()
  {
    ToastManager.ToastInstance toastInstance = GetActiveToast();
    // The tween reports finishing after both the slide-in and the slide-out, so the slide-in's
    // finish is ignored here; while it plays, the Toaster is still In.
    if (!toastInstance.m_Toast.isAnimatingOut())
      return;
    toastInstance.m_Root.SetActive(false);
    m_activeType = ToastManager.eToastType.None;
    // A callback that queues another toast only adds to the queue, and that toast is shown on a
    // later Update.
    if (m_activeCallback != null)
      m_activeCallback();
    m_activeCallback = null;
    m_activeData = null;
  }

  public void ClearAllToasts()
  {
    // The queue is null until Start has run.
    if (m_messageQueue == null)
      return;
    m_messageQueue.Clear();
  }

  public enum eToastType
  {
    None = -1,
    Game = 0,
    Frontend = 1,
  }

  public class ToastInstance
  {
    public GameObject m_Root;
    public Toaster m_Toast;
    public UITweener m_Tween;
    private EventDelegate.Callback m_FinishedCallback;

    public ToastInstance(GameObject pRoot, EventDelegate.Callback pFinishedCallback)
    {
      m_Root = pRoot;
      // Takes the first Toaster under the root, inactive ones included; the indexing throws if
      // there is none.
      m_Toast = pRoot.GetComponentsInChildren<Toaster>(true)[0];
      pRoot.SetActive(false);
      // The tween is expected on the Toaster's first child, and only the first UITweener there is
      // used.
      UITweener[] componentsInChildren = m_Toast.transform.GetChild(0).GetComponents<UITweener>();
      m_Tween = componentsInChildren[0];
      m_Tween.AddOnFinished(new EventDelegate.Callback(this.OnFinished));
      m_FinishedCallback = pFinishedCallback;
    }

    private void OnFinished()
    {
      m_FinishedCallback();
    }
  }
}

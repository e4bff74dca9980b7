/*
 * Shows one active pickup's remaining time as a UI bar with an icon. Initialise binds the bar to a
 * pickup handler, subscribes to its time-end and destroy events, resets both tweens and picks the
 * icon. Update then refills the bar each frame. When time ends the bar fades. When the handler is
 * destroyed, the position tween reverses, and on finish the bar unsubscribes, releases the handler
 * and invokes the completion callback.
 */
using System;
using UnityEngine;

public class PickupBar : MonoBehaviour {


    [SerializeField]
    private UISprite progressBar;
    private float _progress;
    public UISprite icon;
    public UILabel quantity;
    public TweenPosition tweenPosition;
    public TweenAlpha tweenAlpha;

    public Action<PickupBar> m_PickupBarOutCompleteAction;
    private PickupManager.PickupHandler m_PickupHandler;

    public float progress {
        get { return _progress; }
        set {
            _progress = value;
            progressBar.fillAmount = _progress;
        }
    }

    public ePickups Pickup {get; private set;}

    public void Initialise(PickupManager.PickupHandler lPickupHandler, Action<PickupBar> lOnPickupBarOutComplete) {
        m_PickupHandler = lPickupHandler;
        m_PickupBarOutCompleteAction = lOnPickupBarOutComplete;
        Pickup = lPickupHandler.Pickup;

        m_PickupHandler.OnTimeEnd += OnTimeEnd;
        m_PickupHandler.OnDestroy += OnHandlerDestroyed;

        // Removes any finish listener added earlier by OnHandlerDestroyed, so a reused bar starts
        // with none attached.
        tweenPosition.onFinished.Clear();
        tweenPosition.ResetToBeginning();
        tweenAlpha.ResetToBeginning();
        tweenAlpha.enabled = false;
        tweenAlpha.gameObject.GetComponent<UIWidget>().alpha = 1.0f;

        // BoostStart shares the Boost icon.
        ePickups tempPick = lPickupHandler.Pickup == ePickups.BoostStart ? ePickups.Boost : lPickupHandler.Pickup;

        UI.Instance.SetSprite(icon, string.Format("Icon_Graphic_{0}", tempPick));
        progress = 1.0f;
    }

    private void OnPickupBarOutComplete() {
        tweenAlpha.ResetToBeginning();
        tweenPosition.onFinished.Clear();
        tweenAlpha.enabled = false;
        tweenAlpha.gameObject.GetComponent<UIWidget>().alpha = 1.0f;

        // Unsubscribing before the handler is released stops its later events from reaching this
        // bar once it is reused.
        m_PickupHandler.OnTimeEnd -= OnTimeEnd;
        m_PickupHandler.OnDestroy -= OnHandlerDestroyed;

        m_PickupHandler = null;

        if (m_PickupBarOutCompleteAction != null) {
            m_PickupBarOutCompleteAction(this);
            // The callback is cleared after it runs, so a repeated completion cannot invoke it
            // again.
            m_PickupBarOutCompleteAction = null;
        }
    }

    private void OnHandlerDestroyed(PickupManager.PickupHandler obj) {
        tweenPosition.onFinished.Add(new EventDelegate(OnPickupBarOutComplete));
        tweenPosition.PlayReverse();
        tweenPosition.ResetToBeginning();
    }

    private void OnTimeEnd(PickupManager.PickupHandler obj) {
        progress = 0;
        tweenAlpha.PlayForward();
    }

    void Update() {
        // The fill is the fraction of time left, for example 3 seconds left of 12 gives 0.25.
        progress = m_PickupHandler.TimeLeft / m_PickupHandler.Duration;
    }
}

/*
 * Drives a full-screen fade with the TweenAlpha on the sprite of the "Fade" panel, all found in
 * Start, which must run before FadeScreen. FadeScreen sets colour, starting alpha and duration at
 * once. For a timed fade it records a state that Update turns into tween playback on a later
 * frame, optionally after a delay counted in unscaled time. FadeCallback, when invoked, runs and
 * clears the stored callback once, and turns the panel off after a FadeOut run.
 */
using UnityEngine;

public class ScreenFade : UIScreen
{
	public delegate void UICallback();

	private enum eFadeState
	{
		None,
		FadeIn,
		FadeOut,
		Delay
	}

	private TweenAlpha m_ScreenFade;

	private UICallback m_FadeCallback;

	private eFadeState m_FadeState;

	private eFadeState m_NextFadeState;

	private float m_FadeStateDelay;

	private UIPanel m_Panel;

	private GameObject m_FadePanelGameObject;

	private bool m_DisableFadePanelOnComplete;

	private UISprite m_FadeSprite;

	public override void Start()
	{
		base.Start();
		m_Panel = SingletonMonoBehaviour<UI>.Instance.GetPanel("Fade");
		if (m_Panel == null)
		{
			MoonBug.LogError("Fade panel came back as null");
			return;
		}
		m_FadePanelGameObject = m_Panel.gameObject;
		m_FadeSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite Fade");
		m_ScreenFade = m_FadeSprite.gameObject.GetComponent<TweenAlpha>();
	}

	private void Update()
	{
		// Frames with a deltaTime of 0.2 s or more are skipped entirely, so a long hitch neither
		// counts down the delay nor starts a tween. The state waits for the next frame.
		if (!(Time.deltaTime >= 0.2f))
		{
			switch (m_FadeState)
			{
			case eFadeState.Delay:
				// Uses unscaled time so the delay still runs out when Time.timeScale is zero.
				m_FadeStateDelay -= Time.unscaledDeltaTime;
				if (m_FadeStateDelay <= 0f)
				{
					m_FadeState = m_NextFadeState;
				}
				break;
			case eFadeState.FadeOut:
				if (!m_FadePanelGameObject.activeSelf)
				{
					m_FadePanelGameObject.SetActive(true);
				}
				m_FadeState = eFadeState.None;
				// Setting the direction first makes ResetToBeginning rewind to the start of that
				// direction, and the second call then plays from there.
				m_ScreenFade.PlayForward();
				m_ScreenFade.ResetToBeginning();
				m_ScreenFade.PlayForward();
				m_DisableFadePanelOnComplete = true;
				break;
			case eFadeState.FadeIn:
				if (!m_FadePanelGameObject.activeSelf)
				{
					m_FadePanelGameObject.SetActive(true);
				}
				m_FadeState = eFadeState.None;
				m_ScreenFade.PlayReverse();
				m_ScreenFade.ResetToBeginning();
				m_ScreenFade.PlayReverse();
				m_DisableFadePanelOnComplete = false;
				break;
			}
		}
	}

	/// <summary>
	/// A fade-in with lTime above zero starts at alpha 0.01 and queues FadeIn, and with zero time
	/// it snaps to full alpha. A fade-out with time starts at alpha 1 and queues FadeOut, and
	/// without time it sets alpha 0 and hides the panel.
	/// </summary>
	public void FadeScreen(bool lFadeIn, Color lColor, UICallback lCallback, float lDelay, float lTime)
	{
		m_FadeCallback = lCallback;
		// The tween is stopped while new values are set, and Update starts it again when the
		// queued state is reached.
		m_ScreenFade.enabled = false;
		m_ScreenFade.duration = lTime;
		m_ScreenFade.delay = 0.001f;
		m_FadeState = eFadeState.None;
		if (lFadeIn)
		{
			if (lTime > 0f)
			{
				lColor.a = 0.01f;
				m_FadeState = eFadeState.FadeIn;
			}
			else
			{
				lColor.a = 1f;
				if (!m_FadePanelGameObject.activeSelf)
				{
					m_FadePanelGameObject.SetActive(true);
				}
			}
		}
		else if (lTime > 0f)
		{
			lColor.a = 1f;
			m_FadeState = eFadeState.FadeOut;
			if (!m_FadePanelGameObject.activeSelf)
			{
				m_FadePanelGameObject.SetActive(true);
			}
		}
		else
		{
			lColor.a = 0f;
			if (m_FadePanelGameObject.activeSelf)
			{
				m_FadePanelGameObject.SetActive(false);
			}
		}
		m_ScreenFade.value = lColor.a;
		m_FadeSprite.color = lColor;
		// With a delay, the queued state is parked in m_NextFadeState behind Delay. An instant
		// fade parks None, so the delay then elapses with nothing to play.
		if (lDelay > 0f)
		{
			m_FadeStateDelay = lDelay;
			m_NextFadeState = m_FadeState;
			m_FadeState = eFadeState.Delay;
		}
		if (m_FadePanelGameObject.activeSelf)
		{
			NGUITools.ImmediatelyCreateDrawCalls(m_FadePanelGameObject);
		}
	}

	public void FadeCallback()
	{
		if (m_FadeCallback != null)
		{
			// Cleared before the call so a callback that starts another fade keeps its newly
			// stored callback.
			UICallback uICallback = m_FadeCallback;
			m_FadeCallback = null;
			uICallback();
		}
		if (m_DisableFadePanelOnComplete)
		{
			m_FadePanelGameObject.SetActive(false);
		}
	}

	public void Flash()
	{
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Flash", lVisible: true);
	}

	public void FlashCallback()
	{
		UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel("Flash");
		panel.gameObject.SetActive(false);
	}

	public void FlashDeath()
	{
		// A white fade-out over one second, with no delay and no callback.
		FadeScreen(lFadeIn: false, Color.white, null, 0f, 1f);
	}

	public void ResetAll()
	{
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Flash", lVisible: false);
	}
}

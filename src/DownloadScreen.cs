/*
 * Loading screen that swaps the hint text on a timer and shows a skip button after a delay. The
 * delay is shorter once the player has skipped before. ShowMenu starts the hint loop and schedules
 * the button, and HideMenu cancels both. SkipPressed notifies subscribers and bumps a persistent
 * skip count, which later showings read to pick the delay.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DownloadScreen : LoadingScreenBase<DownloadScreen> {
    [SerializeField]
    private float m_HintUpdateFreqSeconds = 7.0f;
    [SerializeField]
    private float m_SkipButtonDelayFirstTime = 30.0f;
    [SerializeField]
    private float m_SkipButtonDelaySubsequent = 2.0f;
    public GameObject m_SkipButtonRoot;
    public event Action OnSkipPressed;

    public override void ShowMenu()
    {
        base.ShowMenu();
        // Started by name so HideMenu can stop it with the matching string overload.
        StartCoroutine("UpdateHint");
        float delay = m_SkipButtonDelayFirstTime;
        int skipCount;
        // With the default values the first showing waits 30 s; once the stored count is above
        // zero it waits 2 s.
        if (User.Instance.GetSetting("DownloadScreen.SkippedCount", out skipCount) && skipCount > 0)
        {
            delay = m_SkipButtonDelaySubsequent;
        }

        m_SkipButtonRoot.SetActive(false);
        Invoke("ShowSkipButtonCallback", delay);
        MoonBug.Log("[DownloadScreen] Skip button delay: " + delay, false);
    }

    public override void HideMenu()
    {
        base.HideMenu();
        StopCoroutine("UpdateHint");
        CancelInvoke("ShowSkipButtonCallback");
    }

    [ContextMenu("Skip")]
    public void SkipPressed()
    {
        // Nothing happens, and nothing is counted, unless the screen is active and something has
        // subscribed.
        if (IsScreenActive && OnSkipPressed != null)
        {
            OnSkipPressed();

            int skipCount = User.Instance.IncrementSetting("DownloadScreen.SkippedCount", 1);
            MetricsManager.LogEventWithParameters("SkippedDownload", new Dictionary<string, string>{{"SkippedCount", skipCount.ToString()}}, false);
        }
    }

    private IEnumerator UpdateHint()
    {
        while (true)
        {
            yield return new WaitForSeconds(m_HintUpdateFreqSeconds);
            if (m_HintLabel != null)
            {
                m_HintLabel.text = HintManager.Instance.GetHint();
            }
        }
    }

    private void ShowSkipButtonCallback()
    {
        m_SkipButtonRoot.SetActive(true);
    }
}

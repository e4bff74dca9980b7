/*
 * Update-required prompt: the update button opens the app store page and hides the screen, and
 * each hide records the time and raises OnScreenDismissed, so callers can throttle the prompt with
 * HasShownRecently.
 */
using UnityEngine;

public class CloudClientUpdateRequiredScreen : UISingletonScreen<CloudClientUpdateRequiredScreen>
{
    [SerializeField]
    protected float m_MinutesFrequencyToShow;

    private long m_LastTimeShownUTC;

    public event System.Action OnScreenDismissed;

    protected override string m_ScreenName
    {
        get
        {
            return "CloudClientUpdateRequired";
        }
    }

    public void Update_Callback()
    {
        UISingletonScreen<RateMeScreen>.Instance.OpenAppStoreURL();
        HideMenu();
    }

    public bool HasShownRecently()
    {
        // The absolute difference is used, so a stored time ahead of the clock also counts as
        // recent; with m_MinutesFrequencyToShow 30, a hide 10 minutes ago gives true.
        return Mathf.Abs((float)(EvneDor.FuzzNetTime.UtcNow - EvneDor.FuzzNetTime.EpochToDateTime(m_LastTimeShownUTC, true)).TotalMinutes) < m_MinutesFrequencyToShow;
    }

    public override void HideMenu()
    {
        base.HideMenu();
        m_LastTimeShownUTC = EvneDor.FuzzNetTime.DateTimeToEpoch(EvneDor.FuzzNetTime.UtcNow, false);

        if (OnScreenDismissed != null)
        {
            OnScreenDismissed();
        }
    }
}

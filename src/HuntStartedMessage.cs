/*
 * Message screen that announces a newly started hunt week. ReadyToDisplayMessage tells the message
 * manager whether to show it, and ShowMenu_InvokeNextFrame then sets the headline and the week
 * table. HideMenu marks the shown week as notified, so the readiness check fails for that week
 * afterwards. OnTestMessage forces the check to pass until the screen next hides.
 */
using UnityEngine;

public class HuntStartedMessage : UIScreen, MessageScreens.IMessage
{
    [SerializeField, Header("Hunt")]
    private UILabel m_HeadlineLabel;

    [SerializeField]
    private UITable m_WeekTable;

    [SerializeField]
    private WeeklyHunt.HuntWeekTile m_HuntWeekTilePrefab;


    private	WeeklyHunt.Hunt	m_TargetHunt;
	private	WeeklyHunt.HuntWeek m_TargetWeek;
    /// <summary>
    /// Set by OnTestMessage and cleared in HideMenu; while it is true, ReadyToDisplayMessage skips
    /// the completion, progress and timing checks.
    /// </summary>
    private bool m_TestMessagePending = false;


    protected override string m_ScreenName { get { return name; } }

    public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg)
	{
	
	}
	
    public override void ShowMenu()
    {
        base.ShowMenu();
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        m_TargetHunt = SingletonMonoBehaviour<WeeklyHunt.WeeklyHuntMgr>.Instance.ActiveHunt;
        // Assumes an active hunt exists, which ReadyToDisplayMessage checks before the message is
        // shown.
        m_TargetWeek = m_TargetHunt.GetActiveWeek();
        int lIndex = m_TargetHunt.GetActiveWeekIndex();
        // The last week gets its own headline: with four weeks, index 3 is the final week.
        if (lIndex == m_TargetHunt.NumWeeks - 1)
        {
            m_HeadlineLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_FinalWeek);
        }
        else
        {
            m_HeadlineLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_NewWeek);
        }

        WeeklyHunt.HuntWeekTile.SetupHuntTable(m_HuntWeekTilePrefab, m_TargetHunt, m_WeekTable);

    }

    public override void HideMenu()
    {
        base.HideMenu();
        if (m_TargetWeek != null)
        {
            m_TargetWeek.NotifiedOfStart = true;
        }

        m_TestMessagePending = false;
    }

    public bool ReadyToDisplayMessage()
    {
        WeeklyHunt.Hunt lHunt = SingletonMonoBehaviour<WeeklyHunt.WeeklyHuntMgr>.Instance.ActiveHunt;
        if (lHunt == null)
        {
            return false;
        }

        WeeklyHunt.HuntWeek lActiveWeek = lHunt.GetActiveWeek();
        if (lActiveWeek == null || lActiveWeek.Activity != WeeklyHunt.HuntWeek.eActivity.Current)
        {
            return false;
        }

        if (m_TestMessagePending)
        {
            return true;
        }

        if (lActiveWeek.IsComplete || lActiveWeek.Progress > 1)
        {
            return false;
        }

        // Shows only if the start has not been announced and more than an hour remains: with the
        // end 90 minutes away TotalHours is 1.5 and this returns true, while with 40 minutes left
        // it returns false.
        if (!lActiveWeek.NotifiedOfStart)
        {
            System.TimeSpan lDuration = lActiveWeek.EndDateUTC - System.DateTime.UtcNow;
            return lDuration.TotalHours > 1;
        }

        return false;
    }

    public void OnMessageManagerWillShow()
    {

    }

    public void OnTestMessage(out object pMessageData)
    {
        pMessageData = null;
        m_TestMessagePending = true;
    }

	bool MessageScreens.IMessage.IsScreenActive { get { return IsScreenActive; } }
}

using UnityEngine;

/// <summary>
/// Announces a new speed level after the mission level has gone up; any press closes it.
/// </summary>
public class SpeedLevelUpgradePopup : UISingletonScreen<SpeedLevelUpgradePopup>
{
    [SerializeField]
    private QuestSpeedLevel m_QuestSpeedLevel;

    protected override string m_ScreenName
    {
        get { return "SpeedLevelUpgrade"; }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        if (m_QuestSpeedLevel != null)
        {
            m_QuestSpeedLevel.ResetUI();
        }
    }

    public void Close()
    {
        HideMenu();
    }

    protected override void BackButton()
    {
        Close();
    }
}

using UnityEngine;

/// <summary>
/// The settings screen. Its notifications toggle writes the player's choice and registers or
/// unregisters the device's reminders to match.
/// </summary>
public class SettingsScreen : UISingletonScreen<SettingsScreen>
{
	public SettingsPanel m_NotificationsPanel;

	protected override string m_ScreenName { get { return "Settings"; } }

	public override void ShowMenu()
	{
		base.ShowMenu();
		m_NotificationsPanel.SetToggle(SingletonMonoBehaviour<GameController>.Instance.UserNotificationsEnabled, false);
	}

	public void NotificationsToggle_Callback()
	{
		GameController lGame = SingletonMonoBehaviour<GameController>.Instance;
		lGame.UserNotificationsEnabled = !lGame.UserNotificationsEnabled;
		m_NotificationsPanel.SetToggle(lGame.UserNotificationsEnabled, true);
		lGame.StartCoroutine(lGame.UpdatePushNotificaitonRegistration());
	}
}

using UnityEngine;

/// <summary>
/// Shown over a run when it is paused; the run stays frozen until the player resumes.
/// </summary>
public class PauseMenu : UISingletonScreen<PauseMenu>
{
	protected override string m_ScreenName { get { return "PauseMenu"; } }

	public override void ShowMenu()
	{
		base.ShowMenu();
		Time.timeScale = 0f;
	}

	public void Callback_Resume()
	{
		HideMenu();
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Leaves the run; back in the main menu state, the main menu shows as after a run's end.
	/// </summary>
	public void Callback_ExitGame()
	{
		Callback_Resume();
		SingletonMonoBehaviour<GameController>.Instance.BeginExitGame(() =>
		{
			UIScreen.ClearStack();
			UISingletonScreen<MainMenuScreen>.Instance.ShowMenu();
		});
	}

	protected override void BackButton()
	{
		Callback_Resume();
	}
}

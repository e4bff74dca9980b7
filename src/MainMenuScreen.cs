using System.Collections;
using UnityEngine;

/// <summary>
/// The front end's main screen. Starting a game finishes the track and then runs the intro.
/// </summary>
public class MainMenuScreen : UISingletonScreen<MainMenuScreen>
{
	bool m_Starting;

	protected override string m_ScreenName { get { return "MainMenuScreen"; } }

	public void Update()
	{
		// Cloud actions wait until the player is back on this screen, as on the character screen.
		if (UIScreen.TopScreen == this)
		{
			SingletonMonoBehaviour<User>.Instance.HandleCloudAction();
		}
	}

	public void Callback_StartGame()
	{
		if (m_Starting || SingletonMonoBehaviour<GameController>.Instance.state != GameController.State.MainMenu)
		{
			return;
		}
		m_Starting = true;
		StartCoroutine(StartGame());
	}

	IEnumerator StartGame()
	{
		IEnumerator lJob = SingletonMonoBehaviour<GameController>.Instance.PrepareTrackForEndless();
		while (lJob.MoveNext())
		{
			yield return lJob.Current;
		}
		m_Starting = false;
		HideMenu();
		SingletonMonoBehaviour<GameController>.Instance.GameIntro();
	}

	// Back stays on the main menu, the screen under every other.
	protected override void BackButton()
	{
	}
}

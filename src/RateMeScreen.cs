using UnityEngine;

/// <summary>
/// Sends the player to the game's app store page.
/// </summary>
public class RateMeScreen : UISingletonScreen<RateMeScreen>
{
	[SerializeField] string m_AppStoreURL;

	public void OpenAppStoreURL()
	{
		Application.OpenURL(m_AppStoreURL);
	}
}

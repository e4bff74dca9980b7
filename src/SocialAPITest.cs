/*
 * On each enable, passes FFAchievementManager's LoggedIn state to Generic.HideChildren for this
 * object's children. It then shows the GPG leaderboard and achievement sprites and hides the
 * default ones.
 */
using UnityEngine;

public class SocialAPITest : MonoBehaviour
{
	private void OnEnable()
	{
		Generic.HideChildren(base.transform, SingletonMonoBehaviour<FFAchievementManager>.Instance.LoggedIn);
		SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite GPGLeaderobard").gameObject.SetActive(value: true);
		SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite DefaultLeaderboard").gameObject.SetActive(value: false);
		SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite GPGAchievement").gameObject.SetActive(value: true);
		SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite DefaultAchievement").gameObject.SetActive(value: false);
	}
}

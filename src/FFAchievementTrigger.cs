/*
 * When any collider enters this object's trigger, reports the configured challenge to the shared
 * achievement manager, passing the setting name too when one is set.
 */
using UnityEngine;

public class FFAchievementTrigger : MonoBehaviour {
	[Tooltip("Challenge ID")]
	[SerializeField]
	string m_ChallengeString;

	[SerializeField]
	[Tooltip("Setting name to incrrement")]
	string m_Setting;
	public void OnTriggerEnter(Collider other){
		// A null or empty setting name falls back to plain challenge completion.
		if (!string.IsNullOrEmpty (m_Setting)) {
			SingletonMonoBehaviour< FFAchievementManager >.Instance.CompleteChallengeTriple (m_Setting, m_ChallengeString);
		} else {
			SingletonMonoBehaviour< FFAchievementManager >.Instance.CompleteChallenge (m_ChallengeString);
		}
	}
}

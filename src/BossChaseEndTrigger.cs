using UnityEngine;

/// <summary>
/// Sits at the end of a boss chase lane item: the runner reaching it ends the chase.
/// </summary>
public class BossChaseEndTrigger : TrackTriggerBase
{
	public void OnTriggerEnter(Collider other)
	{
		if (other.GetComponentInParent<MiderelController>() != null)
		{
			SingletonMonoBehaviour<Scylla>.Instance.ChaseEnd();
		}
	}
}

/*
 * Queues a camera track bend of the set amount on the set plane when a collider enters.
 */
using UnityEngine;

public class TrackBendTrigger : TrackTriggerBase
{
	public TrackCurveAnimator.BendPlane plane;
	public float bend;
	
	public void OnTriggerEnter(Collider other)
	{
		SingletonMonoBehaviour<CameraController>.Instance.trackCurveAnimator.EnqueueBend(
			plane,
			bend );
	}
}

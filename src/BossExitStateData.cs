/*
 * Track criteria that BossExitState queues; the tunnel repeats only when repeatTrackLength is
 * positive.
 */
using UnityEngine;

public class BossExitStateData : MonoBehaviour
{
	public EndlessTrackCriteriaData entryTrack;
	public EndlessTrackCriteriaData tunnelTrack;
	public EndlessTrackCriteriaData exitTrack;
	public float repeatTrackLength = 0f;
}

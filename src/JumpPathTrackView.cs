using UnityEngine;

/// <summary>
/// Groups the pickups of one path along the track; pickups collected along it rise in pitch.
/// </summary>
public class JumpPathTrackView : MonoBehaviour
{
	public int pickupCount;
}

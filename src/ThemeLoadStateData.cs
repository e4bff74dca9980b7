/*
 * Settings for theme loading: lead-in, repeat and exit track criteria for the left and right
 * tunnels, time budgets for loading each frame, a cap on resource unloads each frame, and load and
 * fade distances.
 */
using UnityEngine;
using ValidationUtility;

public class ThemeLoadStateData : MonoBehaviour
{
	[System.Serializable]
	public class Tunnel
	{
		public EndlessTrackCriteriaData leadInTrack;
		public EndlessTrackCriteriaData repeatTrack;
		public EndlessTrackCriteriaData exitTrack;
	}
	public Tunnel tunnelTrackLeft;
	public Tunnel tunnelTrackRight;

	[Tooltip("How much time in seconds should the game spend loading in resources each frame during the faded out screen ")]
	public float fadedOutYieldTime = 1.0f;
	
	[Tooltip("How much time in seconds should the game spend loading in resources each frame while running through the tunnels ")]
	public float realTimeYieldTime = 0.004f;
	
	/// <summary>
	/// With the default of 1, at most one resource is unloaded per frame.
	/// </summary>
	public int maxResourcesUnloadPerFrame = 1;

	public float loadTrackDistance = 100.0f;

	public float fadeDistance = 15.0f;
}

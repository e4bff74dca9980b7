/*
 * Component listing intro tracks, an optional repeating zone track enabled by useZoneTracks, and
 * outro tracks, each pairing node data with selection criteria.
 */
using UnityEngine;
using FuzzBuzz;

public class EndlessTransitionCriteria : MonoBehaviour 
{
	[Header("~ Intro ~")]
	public TrackData[] intro;
	
	[Header("~ Zone/Repeating ~")]
	public bool useZoneTracks = false;
	public TrackData zone;
	
	[Header("~ Outro ~")]
	public TrackData[] outro;
	
	[System.Serializable]
	public class TrackData
	{
		[SerializeField]
		private string debugName;
		public EndlessTrackNodeData trackNodeData;
		public EndlessTrackCriteriaData trackCriteria;
	}
}

/*
 * Inspector-set settings for the endless state: the starting and tutorial track criteria, the
 * theme change transition, the initial transition distance range, and the zone and transition
 * dimension lists.
 */
using UnityEngine;
using UnityEngine.Serialization;
using ValidationUtility;
using System.Collections.Generic;

public class EndlessStateData : MonoBehaviour, IValidatable
{
	[System.Serializable]
	public class TransitionData
	{
		public string name;
	}
	
	[Header("- Starting tracks -")]
	public EndlessTrackCriteriaData	startTrackCriteria;
	
	[Header("- Track Lists -")]
	public TrackSectionListData	tutorialTracks;
	
	public EndlessTransitionCriteria themeChangeTransition;
	
	/// <summary>
	/// FormerlySerializedAs makes values saved under either of the two older field names load into
	/// intialTransitionDistanceMin.
	/// </summary>
	[Header("- Transition -")]
	[FormerlySerializedAs("transitionMinDistance")]
	[FormerlySerializedAs("intialTransitionDistance")]
	public float intialTransitionDistanceMin = 600.0f;
	public float intialTransitionDistanceMax = 1000.0f;
	
	[Header("- Endless Track Descriptions -")]
	public bool disableSpacers;
	
	public List<ZoneDimensions> zoneDimensions;
	public TransitionDimensions[] transitionDimensions;
	public TransitionData[] transitionOrder;

	public void RunValidation()
	{	
	}
}

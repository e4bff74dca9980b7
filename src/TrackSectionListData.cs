using System;

/// <summary>
/// Track sections run in order, one piece each (the tutorial).
/// </summary>
[Serializable]
public class TrackSectionListData
{
	public EndlessTrackCriteriaData[] sections = new EndlessTrackCriteriaData[0];
}

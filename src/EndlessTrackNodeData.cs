/// <summary>
/// Attaches a theme descriptor and a render transition effect name to track nodes and queue items
/// through their userData. The extension methods cast userData back with as, which gives null for
/// any other type. The length helpers then use that descriptor. In DifficultyDistance mode the raw
/// length is multiplied by the theme's difficulty distance scale, so 100 with a scale of 1.5 gives
/// 150. Any other mode returns the raw length.
/// </summary>
[System.Serializable]
public class EndlessTrackNodeData
{
	public EndlessThemeDescriptor themeDescriptor;
	public string renderTransitionEffectName;
}

public static class EndlessTrackQueueItemExtensions
{
	public static EndlessTrackNodeData GetEndlessUserData ( this TrackQueueItem item )
	{
		return item.userData as EndlessTrackNodeData;
	}
}

public static class EndlessNodeExtensions
{
	public static EndlessTrackNodeData GetEndlessUserData ( this TrackNode node )
	{
		return node.userData as EndlessTrackNodeData;
	}
	
	public static float GetApproxLengthDifficultyScaled ( this TrackNode node )
	{
		return node.GetApproxLength() * node.GetEndlessUserData().themeDescriptor.GetDifficultyDistanceScale();
	}
	
	public static float GetApproxLength ( this TrackNode pNode, eDistanceType pDistanceType )
	{
		if ( pDistanceType == eDistanceType.DifficultyDistance )
			return pNode.GetApproxLength() * pNode.GetEndlessUserData().themeDescriptor.GetDifficultyDistanceScale();

		return pNode.GetApproxLength();
	}

	public static float GetApproxLength ( this TrackQueueItem pItem, eDistanceType pDistanceType )
	{
		if ( pDistanceType == eDistanceType.DifficultyDistance )
			return pItem.approxLength * pItem.GetEndlessUserData().themeDescriptor.GetDifficultyDistanceScale();

		return pItem.approxLength;
	}
}

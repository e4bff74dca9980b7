using System;

/// <summary>
/// Where a theme keeps its layer matrices, and the lane spacing of placed lane items.
/// </summary>
[Serializable]
public class TrackBuilderData
{
	public string laneItemMatrixPath = "Data/LaneItems.asset";
	public string boostMatrixPath = "Data/Boost.asset";
	public string baseMeshMatrixPath = "Data/BaseMeshes.asset";
	public string decorationMatrixPath = "Data/Decorations.asset";
	public float laneWidth = 2.5f;
}

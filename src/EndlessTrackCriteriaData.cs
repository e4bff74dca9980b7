/*
 * Holds inspector-edited filters for choosing endless track pieces. Tracks and each layer kind
 * (lane items, base meshes, decorations, boost) get a pair of required and excluded category
 * flags. Tracks, lane items and base meshes also get a path substring, and the ResManAsset
 * attribute names a folder and extension for each. The last two fields select which layer types a
 * result must include and which errors are reported.
 */
using ResourceMan;
using UnityEngine;

[System.Serializable]
public class EndlessTrackCriteriaData
{
	[EnumFlags( typeof(TrackCategory) )]
	[Header( "~ Track Criteria ~" )]
	public TrackCategory trackCatsRequire;
	[EnumFlags( typeof(TrackCategory))]
	public TrackCategory trackCatsExclude;
	[ResManAsset( "Prefabs/Track Prefabs", ".prefab")]
	public string trackPathContains;
	
	[ResManAsset( "Prefabs/Track Layers/LaneItems", ".prefab")]
	[Header( "~ Lane Item Layer Criteria ~" )]
	public string laneItemPathContains;
	[EnumFlags( typeof( LayerCategory ) )]
	public LayerCategory laneItemsRequire;
	[EnumFlags( typeof( LayerCategory ))]
	public LayerCategory laneItemsExclude;

	[Header( "~ Basemesh Layer Criteria ~" )]
	[ResManAsset( "Prefabs/Track Layers/Base Meshes", ".prefab")]
	public string baseMeshPathContains;
	[EnumFlags( typeof( LayerCategory ) )]
	public LayerCategory baseMeshesRequire;
	[EnumFlags( typeof( LayerCategory ))]
	public LayerCategory baseMeshesExclude;
	
	[Header( "~ Decoration Layer Criteria ~" )]
	[EnumFlags( typeof( LayerCategory ) )]
	public LayerCategory decorationsRequire;
	[EnumFlags( typeof( LayerCategory ))]
	public LayerCategory decorationsExclude;

	[EnumFlags( typeof( LayerCategory ) )]
	[Header( "~ Boost Layer Criteria ~" )]
	public LayerCategory boostLayerRequire;
	[EnumFlags ( typeof ( LayerCategory ) )]
	public LayerCategory boostLayerExclude;
	
	[EnumFlags( typeof( QueueConstructor.LayerType ))]
	public QueueConstructor.LayerType layersRequired = QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes;
	[EnumFlags( typeof( QueueConstructor.ErrorReport ) )]
	public QueueConstructor.ErrorReport errorReporting = QueueConstructor.ErrorReport.Any;
}

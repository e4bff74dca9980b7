/*
 * Serializable data classes that configure the endless track: per-asset pool limits, the
 * controller's data with its state data references, pool multipliers and visible ranges, and
 * settings for each transition, zone and theme. ThemeStyle is the only class here with logic, a
 * check on whether its alternate theme can be used.
 */
using System;
using UnityEngine;
using ValidationUtility;
using Random = UnityEngine.Random;
using ResourceMan;

[Serializable]
public class AssetPoolLimit
{   
	/// <summary>
	/// The ResManAsset attribute ties AssetName to a .prefab resource.
	/// </summary>
	[ResManAsset(null, ".prefab", null, null, null)]
	public string AssetName;
	public bool EnableLimit;
	public float Multiplier;
}

public class EndlessTrackControllerData : MonoBehaviour
{
	public TrackBuilderData builderData;
	public SpeedTimeCurve timeSpeedCurve;
	
	[Header("State Data")]
	public EndlessStateData endlessStateData;
	public ThemeSelectStateData themeTransitionStateData;
	public ThemeLoadStateData themeLoadStateData;
	/// <summary>
	/// This is the data that BossExitState.Initialise stores and reads for its entry, tunnel and
	/// exit tracks.
	/// </summary>
	public BossExitStateData bossExitStateData;

	public AssetPoolLimit[] AssetPoolLimits;
	public bool debugAutoGrowAssetPools = false;
	
	[Header("Controllers")]
	public CoinStreamController coinStreamPrefab;

	[Header("Pool Multipliers")]
	[Tooltip("Values that tweak the calculated asset requirements of the track layers.\n " +
			 "These should be as low as you can go without getting errors about exhausting the pools")]
	public float assetPoolMultiplier = 1.0f;
	public float objectPoolMultiplier = 1.0f;
	[Header("Pool calculation")]
	public float assetRequirementOversampling = 2.0f;
	
	[Header("Asset/Object Visible Ranges")]
	public float objectRangeAhead = 180.0f;
	public float objectRangeBehind = 30.0f;
	public float assetRangeAhead = 120.0f;
	public float assetRangeBehind = 10.0f;
}

[Serializable]
public class TransitionDimensions
{
	public string			name;
	public float			transitionLength;
	public float			exitZoneLength;
	public bool				isSkippable = false;
	
	[Header("Midway transition")]
	[Tooltip("A 'setpiece' track that appears halfway along a transition")]
	public bool				useMidwayTrack;
	/// <summary>
	/// EnumFlags lets several LayerCategory flags combine in one value, so a requirement or
	/// exclusion can name more than one category.
	/// </summary>
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory	midwayLaneItemRequirements;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory	midwayLaneItemExclusions;

	[Header("End of transition")]
	public bool				useTransitionEndTrack;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory	endLaneItemRequirements;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory	endLaneItemExclusions;
}

[Serializable]
public class ZoneDimensions
{
	[Header("~~ Zone ~~")]
	public float			approxZoneLength;
	public float			approxZoneTransitionLength;

	[Tooltip("Set this to 0 to be available at all mission levels. Used to set beginner tracks")]
	public float			maxMissionLevel = 0;

	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory	laneItemsRequire;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory	laneItemsExclude;
}

[Serializable]
public class ThemeStyle
{
	public bool isDebugTheme;

	public ResourceMan.Context themeContext;

	public bool enableAltTheme = false;
	public ResourceMan.Context altThemeContext;
	public float altThemeContextIntervalDistance;
	public float altThemeContextLength;

	/// <summary>
	/// Both conditions must hold, so an alternate theme that is enabled but has an empty context,
	/// with a count of 0, still returns false.
	/// </summary>
	public bool HasAltTheme()
	{
		return enableAltTheme && altThemeContext.count > 0;
	}
}

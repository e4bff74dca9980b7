/*
 * Settings for the theme select entry: entry track criteria for the transition-only, boss and
 * unlocked-boss cases, the entry output offsets, the entrance model prefab path and the bend limit
 * inside the tunnel.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using ResourceMan;

public class ThemeSelectStateData : MonoBehaviour
{
	[Header("Entry Track")] 
	public EndlessTrackCriteriaData entryTrackTransitionOnly;
	
	public EndlessTrackCriteriaData entryTrackBoss;
	
	public EndlessTrackCriteriaData entryTrackBossUnlocked;
	
	public Vector2[] entryTrackOutputOffsets;

	[ResManAsset(null, ".model.prefab", null, null, null)]
	public string entranceModelPath;
	
	[Tooltip("Bend up and down while in the tunnel")]
	public float maxBendXZ = 3.0f;
}

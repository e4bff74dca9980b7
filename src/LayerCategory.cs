using System;

/// <summary>
/// What a track layer holds; layer criteria require or exclude these flags.
/// </summary>
[Flags]
public enum LayerCategory
{
	None = 0,
	Coins = 1 << 0,
	Obstacles = 1 << 1,
	Pickups = 1 << 2,
	Easy = 1 << 3,
	Hard = 1 << 4,
	Tutorial = 1 << 5,
	Setpiece = 1 << 6,
}

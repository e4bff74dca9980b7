using System;

/// <summary>
/// What a track piece is for; track criteria require or exclude these flags.
/// </summary>
[Flags]
public enum TrackCategory
{
	None = 0,
	Standard = 1 << 0,
	Start = 1 << 1,
	Tutorial = 1 << 2,
	TunnelEntry = 1 << 3,
	Tunnel = 1 << 4,
	TunnelExit = 1 << 5,
	Boss = 1 << 6,
}

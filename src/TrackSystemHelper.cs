/// <summary>
/// Settings shared by the track system's components.
/// </summary>
public static class TrackSystemHelper
{
	public static bool hideTrackGizmos;
}

/// <summary>
/// The track the runner is on (endless or boss), as the game drives it.
/// </summary>
public interface ITrackController
{
	/// <summary>
	/// Brings back every lane item of the placed track, collected or destroyed ones included.
	/// </summary>
	void ResetLaneItems();
}

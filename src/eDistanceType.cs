/// <summary>
/// RawDistance is track length as run; DifficultyDistance scales each piece by its theme's
/// difficulty distance scale.
/// </summary>
public enum eDistanceType
{
	RawDistance,
	DifficultyDistance,
}

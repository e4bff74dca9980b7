/// <summary>
/// How much track decoration is placed; a decoration layer is used up to its own level.
/// </summary>
public enum DecorationLevel
{
	Fastest,
	Fast,
	Simple,
	Good,
	Beautiful,
	Fantastic,
}

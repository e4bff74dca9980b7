/// <summary>
/// How a boss lane walker moves: walking upright, rolling, or either at random.
/// </summary>
public enum eWalker
{
    Walk,
    Roll,
    Random,
}

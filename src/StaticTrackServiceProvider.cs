/// <summary>
/// Gives the track system the game objects it works with.
/// </summary>
public class StaticTrackServiceProvider
{
	private static readonly StaticTrackServiceProvider s_Instance = new StaticTrackServiceProvider();

	public static StaticTrackServiceProvider Get()
	{
		return s_Instance;
	}

	public GameController gameController
	{
		get { return SingletonMonoBehaviour<GameController>.Instance; }
	}

	public MiderelController playerController
	{
		get { return SingletonMonoBehaviour<MiderelController>.Instance; }
	}
}

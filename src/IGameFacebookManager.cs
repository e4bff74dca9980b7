/// <summary>
/// The game's side of the Facebook sign-in, told by FacebookLoginManager when a stored session is
/// restored.
/// </summary>
public interface IGameFacebookManager
{
    void FacebookConnected();
}

/// <summary>
/// Playable characters, by their index in CharacterManager.CharacterNames.
/// </summary>
public enum eAvatar
{
    None = -1,
    Miderel = 0,
    Lina = 1,
}

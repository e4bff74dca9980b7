using EvneDor.MiderelTrollRace2.FriendChallenge;

/// <summary>
/// Holds the friend challenge accepted for the next run, if any, and whether challenge rewards may
/// be shown yet.
/// </summary>
public class ChallengeManager : SingletonMonoBehaviour<ChallengeManager>
{
    public bool m_CanShowRewards;

    public FriendChallenge ActiveFriendChallenge { get; private set; }
}

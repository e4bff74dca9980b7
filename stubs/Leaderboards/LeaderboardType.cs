// Stands in for the leaderboard server's board keys.
namespace EvneDor.MiderelTrollRace2.LeaderboardOverride
{
    public enum LeaderboardType
    {
        HighestScore
    }
}

// Stands in for the leaderboard service: no board is ever downloaded, so no rank lies ahead of any score.
using System.Collections.Generic;

public static class LeaderboardHelper
{
    public static readonly List<int> ScoreQueries = new List<int>();

    /// <summary>
    /// Points still needed to reach the next rank; 0 when no rank is known.
    /// </summary>
    public static int GetScoreToNextRank(int pScore)
    {
        ScoreQueries.Add(pScore);
        return 0;
    }
}

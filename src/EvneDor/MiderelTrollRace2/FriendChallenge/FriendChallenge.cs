using System;
using EvneDor.MiderelTrollRace2.FriendChase;

namespace EvneDor.MiderelTrollRace2.FriendChallenge
{
    /// <summary>
    /// A challenge a friend sent: beat their result on the named leaderboard.
    /// </summary>
    [Serializable]
    public class FriendChallenge
    {
        public FriendChaseScore Challenger;
        public int Result;
        public string LeaderboardType;
    }
}

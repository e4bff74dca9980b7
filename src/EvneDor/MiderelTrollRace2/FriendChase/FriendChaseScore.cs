using System;

namespace EvneDor.MiderelTrollRace2.FriendChase
{
    /// <summary>
    /// A friend's score to chase during a run, with how to show the friend.
    /// </summary>
    [Serializable]
    public class FriendChaseScore
    {
        public string DisplayName;
        public string ImageUrl;
        public int Score;
    }
}

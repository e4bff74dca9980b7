using System;
using System.Collections.Generic;
using EvneDor.MiderelTrollRace2.FriendChase;
using EvneDor.MiderelTrollRace2.LeaderboardOverride;

/// <summary>
/// Follows the run's score against friends' scores: the nearest score still ahead (within the trail
/// limit) is shown until the player passes it, then the next one is fetched. Friends' scores come from
/// the social leaderboard; without one there is nobody to chase.
/// </summary>
public class FriendChaser
{
    protected const int SCORE_MAXIMUM_TRAIL = 5000;

    protected bool m_FriendChaserDisabled;
    protected Stack<FriendChaseScore> m_FriendChaseScores = new Stack<FriendChaseScore>();
    protected LeaderboardType m_LeaderboardType;
    protected int m_ScoreMaximumTrail = SCORE_MAXIMUM_TRAIL;

    private int m_CurrentScore;

    public event Action OnShouldHideFriendChase;
    public event Action<FriendChaseScore> OnShouldShowFriendChase;

    public FriendChaseScore DisplayableFriendChase { get; private set; }

    /// <summary>
    /// Points still needed to pass the friend shown, or 0 when nobody is shown.
    /// </summary>
    public int DisplayableScoreDifference
    {
        get { return DisplayableFriendChase != null ? DisplayableFriendChase.Score - m_CurrentScore : 0; }
    }

    public void UpdateProgress(int pScore, int pCoins, float pDistance)
    {
        m_CurrentScore = pScore;
        if (m_FriendChaserDisabled)
        {
            return;
        }

        if (DisplayableFriendChase != null && pScore > DisplayableFriendChase.Score)
        {
            DisplayableFriendChase = null;
            if (OnShouldHideFriendChase != null)
            {
                OnShouldHideFriendChase();
            }
        }

        if (DisplayableFriendChase != null)
        {
            return;
        }

        if (m_FriendChaseScores.Count == 0)
        {
            _FetchNextFriends(pScore);
        }

        while (m_FriendChaseScores.Count > 0 && m_FriendChaseScores.Peek().Score <= pScore)
        {
            m_FriendChaseScores.Pop();
        }

        if (m_FriendChaseScores.Count > 0 && m_FriendChaseScores.Peek().Score - pScore <= m_ScoreMaximumTrail)
        {
            DisplayableFriendChase = m_FriendChaseScores.Pop();
            if (OnShouldShowFriendChase != null)
            {
                OnShouldShowFriendChase(DisplayableFriendChase);
            }
        }
    }

    /// <summary>
    /// Pushes the friends ahead of pCurrentScore, nearest last.
    /// </summary>
    protected virtual void _FetchNextFriends(int pCurrentScore)
    {
    }
}

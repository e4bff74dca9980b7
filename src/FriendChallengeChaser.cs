/// <summary>
/// Sets the challenger as the chase target until the player's score reaches the challenger's
/// result, then hands over to ordinary friend chasing and restores the normal trail limit.
/// </summary>
public class FriendChallengeChaser : FriendChaser
{
	private int m_FriendChallengeScore;
	private string m_FriendChallengeDisplayName;
	private string m_FriendChallengeImageUrl;

	public FriendChallengeChaser(EvneDor.MiderelTrollRace2.FriendChallenge.FriendChallenge lChallenge)
	{
		m_FriendChallengeDisplayName = lChallenge.Challenger.DisplayName;
		m_FriendChallengeImageUrl = lChallenge.Challenger.ImageUrl;
		m_FriendChallengeScore = lChallenge.Result;
		// Enum.Parse throws if the challenge's leaderboard type string matches no member of the
		// enum.
		m_LeaderboardType = (EvneDor.MiderelTrollRace2.LeaderboardOverride.LeaderboardType)System.Enum.Parse(typeof(EvneDor.MiderelTrollRace2.LeaderboardOverride.LeaderboardType), lChallenge.LeaderboardType);
		// The trail stays unbounded while the challenger is the target.
		m_ScoreMaximumTrail = System.Int32.MaxValue;
	}

	protected override void _FetchNextFriends(int lCurrentScore)
	{
		if (m_FriendChaserDisabled) return;
		// With a result of 500, a score of 300 pushes the challenger, and a score of 500 or more
		// uses the base fetch.
		if (lCurrentScore >= m_FriendChallengeScore)
		{
			base._FetchNextFriends(lCurrentScore);
			m_ScoreMaximumTrail = SCORE_MAXIMUM_TRAIL;
		}
		else
		{
			EvneDor.MiderelTrollRace2.FriendChase.FriendChaseScore lChaseScore = new EvneDor.MiderelTrollRace2.FriendChase.FriendChaseScore();
			lChaseScore.DisplayName = m_FriendChallengeDisplayName;
			lChaseScore.ImageUrl = m_FriendChallengeImageUrl;
			lChaseScore.Score = m_FriendChallengeScore;
			m_FriendChaseScores.Push(lChaseScore);
		}
	}
}

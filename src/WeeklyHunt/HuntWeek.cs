/*
 * Keeps the state of one hunt week and leans on the parent Hunt for the rest: Activity asks the
 * hunt where this week stands, and every setter of Progress, NotifiedOfStart and RewardCollected
 * marks the hunt's save pending after storing its value.
 */
using System;

namespace WeeklyHunt
{
	/// <summary>
	/// One week of a hunt: its reward, the tokens collected towards it and whether it was claimed.
	/// </summary>
	public class HuntWeek
	{
		public enum eActivity
		{
			Previous,
			Current,
			Pending
		}

		private int m_Progress;
		private bool m_NotifiedOfStart;
		private bool m_RewardCollected;

		public HuntWeek(Hunt pParentHunt, Reward pReward, DateTime pStartDateUTC, DateTime pEndDateUTC)
		{
			ParentHunt = pParentHunt;
			Reward = pReward;
			StartDateUTC = pStartDateUTC;
			EndDateUTC = pEndDateUTC;
		}

		public Hunt ParentHunt { get; private set; }
		public Reward Reward { get; private set; }
		public DateTime StartDateUTC { get; private set; }
		public DateTime EndDateUTC { get; private set; }

		public eActivity Activity { get { return ParentHunt.GetWeekActivity(this); } }

		/// <summary>
		/// Meets the goal at or past the target: with TargetTokens 35, progress 35 or 40 is
		/// complete, while 34 is not.
		/// </summary>
		public bool IsComplete { get { return m_Progress >= Reward.TargetTokens; } }

		public int Progress
		{
			get { return m_Progress; }
			set { m_Progress = value; ParentHunt.MarkSavePending(); }
		}

		public bool NotifiedOfStart
		{
			get { return m_NotifiedOfStart; }
			set { m_NotifiedOfStart = value; ParentHunt.MarkSavePending(); }
		}

		public bool RewardCollected
		{
			get { return m_RewardCollected; }
			set { m_RewardCollected = value; ParentHunt.MarkSavePending(); }
		}
	}
}

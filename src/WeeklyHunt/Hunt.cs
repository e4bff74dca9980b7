/*
 * Builds a weekly hunt from server config. Each week gets the reward named by its identifier and a
 * time window of WeekDurationHours, starting at StartDateUTC. UpdateActiveWeek compares the week
 * start times with the current UTC time and stores a position, which GetActiveWeekIndex,
 * GetActiveWeek and GetWeekActivity read. ToJSONObject and CreateFromJSONObject save and restore
 * each week's progress, start notification and collection flags alongside the server data;
 * MarkSavePending sets a flag that saving with progress or loading clears.
 */
using System;
using System.Collections.Generic;
using EvneDor;

namespace WeeklyHunt
{
	/// <summary>
	/// A run of consecutive weeks, each with a token target and a reward. The active week moves
	/// only when UpdateActiveWeek is called, so it stays put during a run.
	/// </summary>
	public class Hunt
	{
		public static readonly DateTime kMinimumStartTimeUTC = new DateTime(2017, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private static readonly DateTime kEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private HuntServerData m_ServerData;
		private HuntWeek[] m_Weeks;
		// -1 before the first week, NumWeeks after the last.
		private int m_WeekPosition;
		private bool m_SavePending;

		/// <summary>
		/// A week whose reward identifier is unknown gets the default reward that Reward falls back
		/// to.
		/// </summary>
		public Hunt(HuntServerData pServerData, Dictionary<string, Reward> pRewards, bool pFirstInList)
		{
			m_ServerData = pServerData;
			Name = pServerData.Name;
			StartDateUTC = kEpoch.AddMilliseconds(pServerData.StartDateUTC);
			m_Weeks = new HuntWeek[pServerData.Weeks.Length];
			for (int i = 0; i < m_Weeks.Length; i++)
			{
				Reward lReward;
				if (!pRewards.TryGetValue(pServerData.Weeks[i], out lReward))
				{
					lReward = new Reward(new RewardServerData { Identifier = pServerData.Weeks[i] });
				}
				// Week i covers start plus d times i up to start plus d times (i + 1); with d =
				// 168, week 2 runs from 336 to 504 hours after the start.
				m_Weeks[i] = new HuntWeek(this, lReward, StartDateUTC.AddHours(pServerData.WeekDurationHours * i), StartDateUTC.AddHours(pServerData.WeekDurationHours * (i + 1)));
			}
			// The end is the close of the last week; with no weeks it equals the start.
			EndDateUTC = StartDateUTC.AddHours(pServerData.WeekDurationHours * m_Weeks.Length);
			UpdateActiveWeek();
		}

		public string Name { get; private set; }
		public DateTime StartDateUTC { get; private set; }
		public DateTime EndDateUTC { get; private set; }
		public int NumWeeks { get { return m_Weeks.Length; } }

		public HuntWeek GetWeek(int pIndex)
		{
			return m_Weeks[pIndex];
		}

		public int GetWeekIndex(HuntWeek pWeek)
		{
			return Array.IndexOf(m_Weeks, pWeek);
		}

		/// <summary>
		/// -1 when the hunt has not started or is over.
		/// </summary>
		public int GetActiveWeekIndex()
		{
			return (m_WeekPosition >= 0 && m_WeekPosition < m_Weeks.Length) ? m_WeekPosition : -1;
		}

		public HuntWeek GetActiveWeek()
		{
			int lIndex = GetActiveWeekIndex();
			return lIndex == -1 ? null : m_Weeks[lIndex];
		}

		public void UpdateActiveWeek()
		{
			DateTime lNow = DateTime.UtcNow;
			// Rescanned from -1 on each call, so the clock may move in either direction.
			m_WeekPosition = -1;
			// Example: three 168-hour weeks, 400 hours after the start. Weeks starting at 0, 168
			// and 336 have begun, so the position is 2; it moves to 3 (NumWeeks) only at 504 hours
			// or later.
			while (m_WeekPosition + 1 < m_Weeks.Length && m_Weeks[m_WeekPosition + 1].StartDateUTC <= lNow)
			{
				m_WeekPosition++;
			}
			if (m_WeekPosition == m_Weeks.Length - 1 && lNow >= EndDateUTC)
			{
				m_WeekPosition = m_Weeks.Length;
			}
		}

		internal HuntWeek.eActivity GetWeekActivity(HuntWeek pWeek)
		{
			int lIndex = GetWeekIndex(pWeek);
			// Before the hunt starts, every week is Pending; after it ends, every week is
			// Previous.
			if (lIndex < m_WeekPosition)
			{
				return HuntWeek.eActivity.Previous;
			}
			return lIndex == m_WeekPosition ? HuntWeek.eActivity.Current : HuntWeek.eActivity.Pending;
		}

		public bool CollectedAllCompletedWeeks()
		{
			for (int i = 0; i < m_Weeks.Length; i++)
			{
				// Unfinished weeks are not counted, so a hunt with no weeks returns true.
				if (m_Weeks[i].IsComplete && !m_Weeks[i].RewardCollected)
				{
					return false;
				}
			}
			return true;
		}

		internal void MarkSavePending()
		{
			m_SavePending = true;
		}

		public bool IsSavePending()
		{
			return m_SavePending;
		}

		/// <summary>
		/// The server data plus, when asked, each week's progress; saving with progress clears the
		/// pending save.
		/// </summary>
		public object ToJSONObject(bool pIncludeProgress)
		{
			Dictionary<string, object> lJson = (Dictionary<string, object>)EvneDorTools.ToJsonObject(m_ServerData);
			if (pIncludeProgress)
			{
				List<object> lWeeks = new List<object>();
				for (int i = 0; i < m_Weeks.Length; i++)
				{
					lWeeks.Add(new Dictionary<string, object>
					{
						{ "Progress", m_Weeks[i].Progress },
						{ "NotifiedOfStart", m_Weeks[i].NotifiedOfStart },
						{ "RewardCollected", m_Weeks[i].RewardCollected },
					});
				}
				lJson["WeekStates"] = lWeeks;
				// A save without progress leaves the flag set, since it drops the week states.
				m_SavePending = false;
			}
			return lJson;
		}

		public static Hunt CreateFromJSONObject(object pJson, Dictionary<string, Reward> pRewards)
		{
			Hunt lHunt = new Hunt(HuntServerData.CreateFromJson(pJson), pRewards, false);
			object lStates;
			if (((Dictionary<string, object>)pJson).TryGetValue("WeekStates", out lStates))
			{
				List<object> lWeeks = (List<object>)lStates;
				// Saved states beyond NumWeeks are ignored. If fewer were saved, the remaining
				// weeks stay as the constructor made them.
				for (int i = 0; i < lWeeks.Count && i < lHunt.NumWeeks; i++)
				{
					Dictionary<string, object> lState = (Dictionary<string, object>)lWeeks[i];
					// Convert accepts whatever numeric type the JSON reader produced. The bool
					// casts and the indexers throw if a key is missing or has the wrong type.
					lHunt.m_Weeks[i].Progress = Convert.ToInt32(lState["Progress"]);
					lHunt.m_Weeks[i].NotifiedOfStart = (bool)lState["NotifiedOfStart"];
					lHunt.m_Weeks[i].RewardCollected = (bool)lState["RewardCollected"];
				}
			}
			// A hunt just read back has nothing unsaved.
			lHunt.m_SavePending = false;
			return lHunt;
		}
	}
}

/*
 * Runs the weekly token hunt. It loads rewards and hunts from the global config, adopts the hunt
 * with the latest start not in the future, counts track token pickups toward the active week, and
 * hands week rewards to the mystery box page. Config updates only raise a flag, which Update
 * consumes while the main menu is the top screen. A cloud download drops the active hunt and
 * reloads it from the saved setting. The active hunt is stored as JSON under one cloud key. It is
 * saved when Update sees a pending save in the MainMenu, Intro or Result states, and again right
 * after each reward is collected.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SoldaTo;
using MiniJSON;
using MysteryBox;
using UnityEngine;

namespace WeeklyHunt
{
	public class WeeklyHuntMgr : SingletonMonoBehaviour<WeeklyHuntMgr>, IPickupSelectionDelegate
	{
		/// <summary>
		/// Raised after each counted token, before any completion toast is queued.
		/// </summary>
		public event Action OnTokenPickup;

		[SerializeField]
		[Header("Toast UI Data")]
		string m_ToastTokenSpriteName;
		[SerializeField]
		AudioPoolClip m_ToastWeekCompleteSfx;

		[Header("Reward UI Data")]
		[SerializeField]
		RewardUIData m_RewardDataCoin;
		[SerializeField]
		RewardUIData m_RewardDataGem;
		[SerializeField]
		RewardUIData m_RewardDataStartBoost;
		[SerializeField]
		RewardUIData m_RewardDataScoreBoost;

		[Header("Notifications")]
		[SerializeField]
		int m_MaxHuntNotifications = 3;

		public Hunt ActiveHunt { get { return m_ActiveHunt; } }
		/// <summary>
		/// Set by the config update callback and cleared at the start of LoadServerHuntData, even
		/// when that load returns early.
		/// </summary>
		bool m_ServerDataUpdatePending = false;

		/// <summary>
		/// Keyed by reward Identifier and rebuilt on every load. Hunts resolve their week rewards
		/// through it, both from server data and from the saved JSON.
		/// </summary>
		Dictionary<string, Reward> m_RewardDict;

		/// <summary>
		/// Holds hunts in ascending start order; an entry out of order is dropped while loading.
		/// </summary>
		List<Hunt> m_SortedHunts = new List<Hunt>();
		/// <summary>
		/// This may be a hunt restored from the local save rather than an entry of m_SortedHunts.
		/// CheckForNewHunt replaces it only when the names differ.
		/// </summary>
		Hunt m_ActiveHunt;
		
		/// <summary>
		/// Returns null both when no hunt is active and when the active hunt has no current week.
		/// </summary>
		public HuntWeek FindActiveHuntWeek()
		{
			if (m_ActiveHunt != null)
				return m_ActiveHunt.GetActiveWeek();
			return null;
		}

		public void Start()
		{
			// Loads at once if the config is ready. Otherwise the first load waits for a config
			// update to set the pending flag.
			if (SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.IsLoaded)
			{
				OnServerDataAvailable();
			}
			SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.OnValuesUpdated += () =>
			{
				m_ServerDataUpdatePending = true;
			};

			
			if (SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance == null)
			{
				Debug.LogError("Expected PlaceholderPickupMgr to be created at this point. Change Script " +
							   "execution order of the normal PickupManager so it's Start() is before this one.", gameObject);
			}
			SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance.AddPickupDelegate(this);
			SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(ePickups.HuntToken, OnPickupInTrack);

			ValidateRewardUIData();

			SingletonMonoBehaviour<User>.Instance.OnCloudDataDownloaded += OnCloudDataDownloaded;
			SingletonMonoBehaviour<MiderelNotificationMgr>.Instance.OnIdleNotificationCreate += CreateIdleNotifications;
		}

		/// <summary>
		/// Adds three groups of notifications. The first warns that the current week is ending:
		/// priority 1, for a week with some progress that is not yet complete. The second covers
		/// each pending week of the active hunt. The third covers hunts starting after the active
		/// hunt ends.
		/// </summary>
		void CreateIdleNotifications(MiderelNotificationCollection lNotifications, 
									 int lNotifHourLocal, 
									 int lNotifMinutesLocal)
		{
			HuntWeek activeWeek = FindActiveHuntWeek();

			// Active Week ending soon!
			if (activeWeek != null && !activeWeek.IsComplete && activeWeek.Progress >= 1)
			{
				// Targets two hours before the week ends. A negative offset skips the
				// notification.
				int dayOffset = NotificationUtils.CalculateNotificationDayOffset(false, activeWeek.EndDateUTC.AddHours(-2), lNotifHourLocal, lNotifMinutesLocal);
				if (dayOffset >= 0)
				{
					lNotifications.TryAdd(new MiderelNotificationData() { 
						message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_Notification_Ending),
						dayOffset = dayOffset, 
						priority = 1,
						localHour = lNotifHourLocal,
						localMinute = lNotifMinutesLocal
					});
				}
			}

			// Week Starting soon!
			if (this.ActiveHunt != null)
			{
				for (int i = 0; i < m_ActiveHunt.NumWeeks; i++)
				{
					HuntWeek week = m_ActiveHunt.GetWeek(i);

					if (week.Activity == HuntWeek.eActivity.Pending)
					{
						int dayOffset = NotificationUtils.CalculateNotificationDayOffset(true, week.StartDateUTC, lNotifHourLocal, lNotifMinutesLocal);
						// The last week gets the final-week text; for example, with NumWeeks 4
						// that is i == 3.
						LocalisationEnum openingLocId = (i == m_ActiveHunt.NumWeeks - 1) ? LocalisationEnum.Hunt_FinalWeek : LocalisationEnum.Hunt_NewWeek;

						lNotifications.TryAdd(new MiderelNotificationData() { 
							message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(openingLocId)
									, dayOffset = dayOffset
									, priority = 0
									, localHour = lNotifHourLocal
									, localMinute = lNotifMinutesLocal
								});
					}
				}
			}

			// New Hunt Before Ending...
			int counter = 0;
			for (int i = 0; i < m_SortedHunts.Count; i++)
			{
				// With no active hunt, every loaded hunt qualifies.
				if (ActiveHunt == null || m_SortedHunts[i].StartDateUTC > ActiveHunt.EndDateUTC)
				{
					Hunt hunt = m_SortedHunts[i];

					int dayOffset = NotificationUtils.CalculateNotificationDayOffset(true, hunt.StartDateUTC, lNotifHourLocal, lNotifMinutesLocal);
					lNotifications.TryAdd(new MiderelNotificationData() { message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_NewWeek), dayOffset = dayOffset, priority = 0 });

					// The cap is checked after each TryAdd. With m_MaxHuntNotifications 3, counter
					// runs 0, 1, 2, 3 across four adds before the break.
					if (counter >= m_MaxHuntNotifications)
						break;
					counter++;
				}
			}
		}

		void OnCloudDataDownloaded()
		{
			MoonBug.Log("[WeeklyHunt] OnCloudDataDownloaded Abandoning existing hunt", false);
			// Clearing first makes LoadServerHuntData call LoadLocalActiveHunt, which reads the
			// downloaded setting.
			m_ActiveHunt = null;
			LoadServerHuntData();
		}

		void ValidateRewardUIData()
		{
			
		}

		void OnServerDataAvailable()
		{
			LoadServerHuntData();
		}

		void ValidateHuntData()
		{
			// Validate there's not a 'start time before the feature exists' error and also that none of the Hunts overlap
			DateTime lastEnd = new DateTime(0);
			Hunt lastHunt = null;
			for (int i = 0; i < m_SortedHunts.Count; i++)
			{
				if (m_SortedHunts[i].StartDateUTC < Hunt.kMinimumStartTimeUTC)
				{
					Debug.LogError("[WeeklyHunt] Did not expect a start date before " + Hunt.kMinimumStartTimeUTC + " when this feature did not exist. Is the timestamp on the server data in seconds instead of milliseconds? Hunt:" + m_SortedHunts[i].Name);
				}
				// lastEnd starts at tick zero, so the first hunt cannot match. lastHunt is
				// therefore set whenever this message is built.
				if (m_SortedHunts[i].StartDateUTC < lastEnd)
					Debug.LogError("[WeeklyHunt] Did not expect hunts to overlap. Fix in server data. Hunt:" + m_SortedHunts[i].Name + " and Hunt:" + lastHunt.Name);
				lastEnd = m_SortedHunts[i].EndDateUTC;
				lastHunt = m_SortedHunts[i];
			}
		}

		void CheckForNewHunt()
		{
			// Picks the hunt with the latest start that is not after now. Because of >=, a tie
			// goes to the later index. For example, with starts on days 1, 8 and 15 and now on day
			// 10, index 1 wins.
			int startHunt = -1;
			DateTime latestStart = new DateTime(0);
			// Find latest start time:
			for (int i = 0; i < m_SortedHunts.Count; i++)
			{
				if (m_SortedHunts[i].StartDateUTC <= DateTime.UtcNow && m_SortedHunts[i].StartDateUTC >= latestStart)
				{
					startHunt = i;
					latestStart = m_SortedHunts[i].StartDateUTC;
				}
			}
			if (startHunt != -1)
			{
				// Found a new hunt to start.
				Hunt hunt = m_SortedHunts[startHunt];

				// Comparing by Name keeps a restored hunt, and its progress, when the server lists
				// the same hunt again.
				if (m_ActiveHunt == null || m_ActiveHunt.Name != hunt.Name)
				{
					// Don't track existing hunt more than once.
					HuntWeek prevWeek = null;
					if (m_ActiveHunt != null)
					{
						// Hunt Replacing another hunt.
						if (!m_ActiveHunt.CollectedAllCompletedWeeks())
						{
							MoonBug.Log("[WeeklyHunt] Ending hunt with uncollected prizes", false);
						}
						// The old week is captured before replacement so its progress can carry
						// over.
						prevWeek = m_ActiveHunt.GetActiveWeek();
					}
					MoonBug.Log("[WeeklyHunt] New hunt started!", false);
					m_ActiveHunt = hunt;
					m_ActiveHunt.UpdateActiveWeek();

					var activeWeek = m_ActiveHunt.GetActiveWeek();
					if (activeWeek != null && prevWeek != null)
					{
						MoonBug.Log("[WeeklyHunt] New hunt week overrides currently active hunt week, maintaining progress of: " + prevWeek.Progress, false);
						if (prevWeek.IsComplete)
						{
							// A completed old week fills the new one. Otherwise progress is
							// clamped to the new target, so 40 against a target of 35 becomes 35,
							// and 10 stays 10.
							activeWeek.Progress = activeWeek.Reward.TargetTokens;
						}
						else
						{
							activeWeek.Progress = Mathf.Clamp(prevWeek.Progress, 0, activeWeek.Reward.TargetTokens);
						}
						activeWeek.NotifiedOfStart = prevWeek.NotifiedOfStart;
						activeWeek.RewardCollected = prevWeek.RewardCollected;
					}
				}
			}
		}

		[ContextMenu("Load Server Hunt Data")]
		public void LoadServerHuntData()
		{
			m_ServerDataUpdatePending = false;
			if (!SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.IsLoaded)
			{
				Debug.LogError("[WeeklyHuntMgr] Expected HTR2GlobalConfig to be loaded to load server data.");
				return;
			}
			if (!SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.TryGetValue("WeeklyHunt", out object value))
			{
				Debug.LogError("[WeeklyHuntMgr] Expected WeeklyHunt in server data.");
				return;
			}

			m_RewardDict = new Dictionary<string, Reward>();
			// These casts and indexers throw if the config value is not a dictionary holding
			// Rewards and Hunts lists.
			Dictionary<string, object> data = (Dictionary<string, object>)value;
			List<object> rewardData = (List<object>)data["Rewards"];
			for (int i = 0; i < rewardData.Count; i++)
			{
				var serverData = RewardServerData.CreateFromJson(rewardData[i]);
				// For duplicate identifiers, the first entry wins.
				if (!m_RewardDict.ContainsKey(serverData.Identifier))
				{
					m_RewardDict[serverData.Identifier] = new Reward(serverData);
				}
				else
				{
					Debug.LogError("[WeeklyHunt] Data error, non-unique Reward identifier ignored: " + serverData.Identifier);
				}
			}

			m_SortedHunts = new List<Hunt>();
			List<object> hunts = (List<object>)data["Hunts"];
			long lastStartDate = 0;
			for (int i = 0; i < hunts.Count; i++)
			{
				var huntData = HuntServerData.CreateFromJson(hunts[i]);
				// Each start is compared with the last accepted start. With starts 100, 300, 200,
				// 250, both 200 and 250 are dropped, because each is below 300.
				if (huntData.StartDateUTC < lastStartDate)
				{
					Debug.LogError("[WeeklyHunt] Expected Hunts already sorted by start date! But found:" +
								   huntData.Name + " out of order. Ignoring it!");
					continue;
				}
				lastStartDate = huntData.StartDateUTC;

				Hunt hunt = new Hunt(huntData, m_RewardDict, i == 0);
				StringBuilder sb = new StringBuilder(
					string.Format("[WeeklyHunt] Found hunt at index:{0} that starts (localTime):{1} and ends:{2}", 
								  i, 
								  hunt.StartDateUTC.ToLocalTime(), 
								  hunt.EndDateUTC.ToLocalTime()));
				for (int weekIt = 0; weekIt < hunt.NumWeeks; weekIt++)
				{
					HuntWeek week = hunt.GetWeek(weekIt);
					sb.Append(string.Format("\n Week:{0} (LocalTime) Starts:{1} Ends:{2}", 
											weekIt, 
											week.StartDateUTC.ToLocalTime(), 
											week.EndDateUTC.ToLocalTime()));
				}

				m_SortedHunts.Add(hunt);
			}

			ValidateHuntData();

			// The saved hunt is read only when none is in memory, so a reload keeps live progress.
			if (m_ActiveHunt == null)
			{
				LoadLocalActiveHunt();
			}
			CheckForNewHunt();
		}

		[ContextMenu("Load Local")]
		void LoadLocalActiveHunt()
		{
			// An empty string, as written by DebugClearActiveHunt, counts as no saved hunt.
			if (User.Instance.GetSetting("WeeklyHunt.ActiveHunt.v2", out string json) && !string.IsNullOrEmpty(json))
			{
				//System hadn't exist during the time that this is being released, so only Active hunt is possible. If still active, recreate it.
				object pValue = Json.Deserialize(json);
				Hunt hunt = Hunt.CreateFromJSONObject(pValue, m_RewardDict);
				// A saved hunt whose start is in the future leaves m_ActiveHunt unchanged.
				if (hunt.StartDateUTC < DateTime.UtcNow)
				{
					m_ActiveHunt = hunt;
					m_ActiveHunt.UpdateActiveWeek();
				}
				else
				{
					Debug.LogError("[WeeklyHunt] Saved hunt has been ignored because it's start date is in the future. Hunt:" + hunt.Name + " StartDate(Local):" + hunt.StartDateUTC.ToLocalTime());
				}
			}
			else
			{
				m_ActiveHunt = null;
			}
		}

		[ContextMenu("Save to Local")]
		void SaveLocalActiveHunt()
		{
			// With no active hunt nothing is written, so the previous saved value stays.
			if (m_ActiveHunt != null)
			{
				// Local cache = only keep the Active Hunt.
				string cachedData = Json.Serialize(m_ActiveHunt.ToJSONObject(true));
				User.Instance.SetSettingCloud("WeeklyHunt.ActiveHunt.v2", cachedData);
			}
		}

		[ContextMenu("Pickup Token")]
		void OnTokenPickedUpInternal()
		{
			// A token does nothing when there is no current week or the week is already complete.
			// The toast fires only on the token that completes the week.
			if (m_ActiveHunt != null)
			{
				var curWeek = m_ActiveHunt.GetActiveWeek();
				if (curWeek != null && !curWeek.IsComplete)
				{
					// There IS and had been an active week.
					curWeek.Progress++;
					if (OnTokenPickup != null)
					{
						OnTokenPickup();
					}
					if (curWeek.IsComplete)
					{
						SingletonMonoBehaviour<ToastManager>.Instance.QueueToast(ToastMessageData.CreateMessage(
							SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_FinishedHuntBrief),
							m_ToastTokenSpriteName,
							pTotal: curWeek.Reward.TargetTokens,
							pAmount: curWeek.Progress,
							pSoundClip: m_ToastWeekCompleteSfx));
					}
				}
			}
		}

		void UpdateActiveWeek()
		{
			if (m_ActiveHunt != null)
			{
				// Warning! We might have multiple weeks completed, but uncollected.
				// While not desired, we can still assign a week end date etc. for this and ignore all of the completed weeks for now.
				m_ActiveHunt.UpdateActiveWeek();
			}
		}

		void OnPickupInTrack(ePickups pPickup, bool pNewState)
		{
			// Only a pickup whose new state is true counts as a collected token.
			if (pNewState)
			{
				OnTokenPickedUpInternal();
			}
		}

		[ContextMenu("Clear Active Hunt")]
		void DebugClearActiveHunt()
		{
			m_ActiveHunt = null;
			// The empty string written here is treated as absent by LoadLocalActiveHunt.
			User.Instance.SetSettingCloud("WeeklyHunt.ActiveHunt.v2", string.Empty);
		}

		[ContextMenu("Complete Week")]
		public void DebugCompleteCurrentWeek()
		{
			if (m_ActiveHunt != null)
			{
				var curWeek = m_ActiveHunt.GetActiveWeek();
				if (curWeek != null)
				{
					// Repeats the normal pickup path, so OnTokenPickup and the completion toast
					// fire as in play.
					while (curWeek.Progress < curWeek.Reward.TargetTokens)
					{
						OnTokenPickedUpInternal();
					}
				}
			}
		}
		[ContextMenu("Mark Hunt Weeks as Uncollected")]
		public void DebugMarkWeeksAsUncollected()
		{
			if (m_ActiveHunt != null)
			{
				for (int i = 0; i < m_ActiveHunt.NumWeeks; i++)
				{
					m_ActiveHunt.GetWeek(i).RewardCollected = false;
				}
			}
		}
		/// <summary>
		/// Builds a prize for the week's reward type and queues it on the mystery box page. The
		/// week is marked collected, and lOnRewarded is called, only from that page's callback. For
		/// an unhandled type no prize is built, and lOnRewarded is never called.
		/// </summary>
		public void CollectReward(HuntWeek lWeek, Action lOnRewarded)
		{
			PrizeInstance reward = null;
			switch (lWeek.Reward.Type)
			{
				case eRewardType.Coins:
					{
						reward = MysteryBoxManager.Instance.SpecificPrize(ePrizeType.Coin, lWeek.Reward.Amount, EMysteryBoxType.Tier1, EMysteryBoxStyle.Default);
						break;
					}
				case eRewardType.Gems:
					{
						reward = MysteryBoxManager.Instance.SpecificPrize(ePrizeType.Gem, lWeek.Reward.Amount, EMysteryBoxType.Tier1, EMysteryBoxStyle.Default);
						break;
					}
				case eRewardType.StartBoost:
					{
						reward = MysteryBoxManager.Instance.SpecificPrize(ePrizeType.StartBoost, lWeek.Reward.Amount, EMysteryBoxType.Tier1, EMysteryBoxStyle.Default);
						break;
					}
				case eRewardType.ScoreBoost:
					{
						reward = MysteryBoxManager.Instance.SpecificPrize(ePrizeType.ScoreBoost, lWeek.Reward.Amount, EMysteryBoxType.Tier1, EMysteryBoxStyle.Default);
						break;
					}
				case eRewardType.MysteryBox:
					{
						// The parse result is ignored; on failure the type falls back to Tier1.
						TryGetMysteryBoxType(lWeek.Reward.TypeParams, out EMysteryBoxType boxType, out EMysteryBoxStyle lBoxStyle);
						reward = MysteryBoxManager.Instance.RandomPrize(boxType, lBoxStyle);
						break;
					}
				default:
					Debug.LogError("[WeeklyHunt] Unimplemented reward type. No reward given: " + lWeek.Reward.Type);
					break;
			}
			
			if (reward != null)
			{
				// This is backwards from how the code typically works, we've got a reward instance, and we need the pickup that that reward points at
				Pickup pickup = PickupManager.Instance.GetPickup(ePickups.HuntToken);
				MysteryBoxRewardsPage.Instance.AddPendingMysteryBoxPrize(
					reward,
					() => { MarkWeekAsRewarded(lWeek); lOnRewarded(); },
					lWeek.Reward.Type != eRewardType.MysteryBox,
					pickup.m_AudioOnPickedUp.GetClip());
				MysteryBoxRewardsPage.Instance.ShowMenu();
			}
		}

		/// <summary>
		/// Saves right after marking the week collected, then logs analytics.
		/// </summary>
		void MarkWeekAsRewarded(HuntWeek lWeek)
		{
			lWeek.RewardCollected = true;
			SaveLocalActiveHunt();

			// Log Analytics:
			int weekIndex = lWeek.ParentHunt.GetWeekIndex(lWeek);
			MetricsManager.LogEventWithParameters(
				eventName: string.Format("Hunt Week Completed {0}", weekIndex + 1),
				parameters: new Dictionary<string, string>() {
					{ "Hunt", lWeek.ParentHunt.Name },
				}, session: false);

			// Counts collected weeks, including this one. For example, in a 4-week hunt with weeks
			// 0 and 2 already collected, this gives 3, and the all-weeks event is not logged.
			int sumWeeksCompleted = 0;
			for (int i = 0; i < lWeek.ParentHunt.NumWeeks; i++)
			{
                HuntWeek week = lWeek.ParentHunt.GetWeek(i);
                if (week.RewardCollected)
                {
                    sumWeeksCompleted++;
                }
            }

			MetricsManager.LogEventWithParameters(
				eventName: "Hunt Week Completed",
				parameters: new Dictionary<string, string>() {
						{ "Hunt", lWeek.ParentHunt.Name },
						{ "Week", (weekIndex + 1).ToString() },
						{ "Completed", sumWeeksCompleted.ToString() },
						{ "Total Completed Ever", User.Instance.IncrementSettingCloud("WeeklyHunt.WeeksCompleteEver", 1).ToString() }
				}, session: false);
			if (sumWeeksCompleted == lWeek.ParentHunt.NumWeeks)
			{
				MetricsManager.LogEvent("All Hunt Weeks Completed", session: false, immediate: true);
			}
		}

		bool TryGetMysteryBoxType(string lRewardTypeParams, out EMysteryBoxType lMysteryBoxType, out EMysteryBoxStyle lMysteryBoxStyle)
		{
			// The style is Default whether or not the parse succeeds.
			lMysteryBoxStyle = EMysteryBoxStyle.Default;
			if (EnumExtensions.TryParse(lRewardTypeParams, out lMysteryBoxType))
			{
				return true;
			}
			lMysteryBoxType = EMysteryBoxType.Tier1;
			Debug.LogError("[WeeklyHunt] Unknown MysteryBox Type in prize data:" + lRewardTypeParams + " Defaulting to:" + lMysteryBoxType);
			return false;
		}

		public bool BlockPickupPlacement(ePickups lPickup)
		{
			// Hunt tokens are blocked when no week is active or the week is complete. Other
			// pickups are never blocked.
			if (lPickup == ePickups.HuntToken)
			{
				HuntWeek huntProgress = FindActiveHuntWeek();
				if (huntProgress != null)
				{
					return huntProgress.IsComplete;
				}
				else
				{
					return true;
				}
			}

			return false;
		}

        /// <summary>
        /// Saves only in the menu, intro and result states, not at pickup time. Server reloads,
        /// week updates and new-hunt checks run only while the main menu is the top screen.
        /// </summary>
        public new void Update()
        {
            switch (SingletonMonoBehaviour<GameController>.Instance.state)
            {
                case GameController.State.MainMenu:
                case GameController.State.Intro:
                case GameController.State.Result:
                    // Caching requirements... Local cache is saved from idling in key games states... not pick up time
                    if (m_ActiveHunt != null && m_ActiveHunt.IsSavePending())
                    {
                        SaveLocalActiveHunt();
                    }
                    break;
            }


            // In lieu of better timed place to call these more rarely:
            if (UIScreen.TopScreen != null && UIScreen.TopScreen == UISingletonScreen<MainMenuScreen>.Instance)
            {
                if (m_ServerDataUpdatePending)
                {
                    LoadServerHuntData();
                }

                UpdateActiveWeek();
                // This check runs only when a hunt exists. With no hunt at all, a new one is found
                // only by LoadServerHuntData.
                if (m_ActiveHunt != null && m_ActiveHunt.GetActiveWeek() == null)
                {
                    CheckForNewHunt();
                }
            }

        }

        /// <summary>
        /// Mystery boxes get a fresh RewardUIData built from the box's UI data. Any other unhandled
        /// type returns null.
        /// </summary>
        public RewardUIData GetRewardUIData(Reward lReward)
		{
			switch (lReward.Type)
			{
				case eRewardType.Coins:
					return m_RewardDataCoin;
				case eRewardType.Gems:
					return m_RewardDataGem;
				case eRewardType.StartBoost:
					return m_RewardDataStartBoost;
				case eRewardType.ScoreBoost:
					return m_RewardDataScoreBoost;
				case eRewardType.MysteryBox:
					{
						TryGetMysteryBoxType(lReward.TypeParams, out EMysteryBoxType boxType, out EMysteryBoxStyle lBoxStyle);
						var boxUIData = MysteryBoxManager.Instance.GetBoxUIData(boxType, lBoxStyle);
						return new RewardUIData()
						{
							LocalisedNameSingular = boxUIData.localisedNameSingular,
							LocalisedNamePlural = boxUIData.localisedNamePlural,
							SpriteNameSingle = boxUIData.spriteName
						};
					}
				default:
					break;
			}
			return null;
		}
	}
}

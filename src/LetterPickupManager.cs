/*
 * Runs the daily word challenge, in which the player collects the letters of one word a day in
 * order. Start and each cloud download call RefreshDailyWordData: it first loads any cached,
 * unexpired word, then asks the server for a new one. HandleResponse picks a word from the cache,
 * the server reply or a rotating local fallback list, and SetDailyWord applies it. SetDailyWord
 * updates the streak index, resets or restores progress and saves the word so later checks reuse
 * it. LetterCollected advances progress, shows toasts and, on the last letter, raises
 * OnWordComplete. GetWordFromServer runs again whenever the app resumes.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

#pragma warning disable 0219

internal class LetterPickupManager : SingletonMonoBehaviour<LetterPickupManager>
{
	private const string REWARDED_KEY = "DailyWord.AwardedDailyPrize";
	private const string BONUS_UNLOCK_KEY = "DailyWord.BonusCharacter.UnlockDayStart";

	/// <summary>
	/// Set to true only in SetDailyWord; WordAvailable, WordActive and TodayComplete all depend on
	/// it.
	/// </summary>
	private bool m_wordReady;
	/// <summary>
	/// Count of letters collected so far, from 0 to the word length. It is reset to 0 for a new
	/// word, otherwise restored from the saved progress setting.
	/// </summary>
	private int m_letterProgress;
	private UILabel m_frontendText;
	private UILabel m_menuTimer;
	public static bool enabled = true;

	/// <summary>
	/// Set by LetterCollected and cleared by ResetPerRunValues, so it only covers the current run.
	/// </summary>
	private bool m_CollectedThisRun;

	[SerializeField]
	private bool m_Debug_IgnoreServerDailyWord;

	public int DailyChallengeIndex;

	public AudioPoolClip m_WordCompleteSound;
	public AudioPoolClip m_ChallengeCompleteSound;
	public AudioPoolClip m_BossUnlockSound;

	private string m_currentWord;
	/// <summary>
	/// Stays at -1 until SetDailyWord stores a word.
	/// </summary>
	private int m_WordDayOfYear = -1;
	public event Action OnWordComplete;

	public bool CollectedLetterThisRun { get { return m_CollectedThisRun; } }

	public int DailyChallengeIndexSafe
	{
		get
		{
			// Keeps the streak index inside the reward table. For example, index 9 with 7 rewards
			// reads reward 6, and a negative index reads reward 0.
			return Mathf.Clamp(DailyChallengeIndex, 0, GameController.Instance.dailyRewards.Length - 1);
		}
	}

	public void Start()
	{
		GameController.Instance.PauseCallback += ApplicationPause;
		User.Instance.OnCloudDataDownloaded += RefreshDailyWordData;
		// Runs once directly because the cloud-download event may not fire before the first use.
		RefreshDailyWordData();
	}

	public void RefreshDailyWordData()
	{
		// Passing null with no fallback loads a cached, unexpired word straight away, and does
		// nothing otherwise while the server request is pending.
		HandleResponse(null, false);
		GetWordFromServer();
	}

	[ContextMenu("Test get from server")]
	private void OnServerUnresponsiveCheckCallback()
	{
		// If neither the cache nor the server has supplied a word by this point, the fallback list
		// is used.
		if(!m_wordReady)
		{
			HandleResponse(null, true);
		}
	}

	private void GetWordFromServer()
	{
		// Scheduled even when the method returns early below. In that case m_wordReady is normally
		// already true, so the timeout callback does nothing.
		Invoke("OnServerUnresponsiveCheckCallback", 30.0f);

		// Before any word is set, WordExpiryTimeUTC is default(DateTime), so the remaining time is
		// negative and a request is sent.
		var timeRemain = (WordExpiryTimeUTC - EvneDor.FuzzNetTime.UtcNow);

		if(DailyChallengeIndex != -1 && timeRemain.TotalSeconds > 0f)
		{
			MoonBug.Log("[DailyWord] We dont need to get a new daily word. Time remain = " + timeRemain.TotalSeconds + " DailyChallengeIndex = " + DailyChallengeIndex);
			return;
		}

		MoonBug.Log("[DailyWord] Getting new daily word from server");

		EvneDor.MiderelTrollRace2.DailyChallenge.DailyChallengeRequest request = new EvneDor.MiderelTrollRace2.DailyChallenge.DailyChallengeRequest();
		// Offset of local time from UTC in milliseconds. For example, a UTC+2 device sends
		// 7200000.
		request.TimeZoneOffset = (long)(DateTime.Now - DateTime.UtcNow).TotalMilliseconds;
		request.fuzznetRequestCompleteCallback += (req) =>
			{
				var response = req.fuzznetResponse as EvneDor.MiderelTrollRace2.DailyChallenge.DailyChallengeResponse;
				if(response == null || req.fuzznetError != null)
				{
					Debug.LogError("[DailyWord] Could not get daily challenge from server. " + (req.fuzznetError != null ? req.fuzznetError.message : String.Empty));
					// A failed request, or a reply of the wrong type, is treated like no reply, so
					// HandleResponse falls back to the cache or the local list.
					response = null;
				}

				HandleResponse(response, true);
			};

		GameController.Instance.fuzzNetter.Send(request, new EvneDor.BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
	}

	/// <summary>
	/// Precedence is: a saved word whose expiry is still ahead, then the server reply, then, only
	/// if lGenerateFallbackHint is set, the next word in the fallback list. If none of these
	/// applies, nothing changes.
	/// </summary>
	private void HandleResponse(EvneDor.MiderelTrollRace2.DailyChallenge.DailyChallengeResponse lResponse, bool lGenerateFallbackHint)
	{
		string word;
		int dayOfYear;
		DateTime expiry;
		bool isNewWord;

		long previousExpiryEpoch;
		if(User.Instance.GetSetting("DailyWord.Current.ExpiryDateUTC", out previousExpiryEpoch))
		{
			expiry = EvneDor.FuzzNetTime.EpochToDateTime(previousExpiryEpoch);
		}
		else
		{
			expiry = EvneDor.FuzzNetTime.EpochToDateTime(0);
		}

		if(expiry > DateTime.UtcNow)
		{
			User.Instance.GetSetting("DailyWord.Current.Word", out word);
			User.Instance.GetSetting("DailyWord.Current.DayOfYear", out dayOfYear);

			isNewWord = false;

			SetDailyWord(word, dayOfYear, expiry, isNewWord);
		}
		else if(lResponse != null)
		{
			word = lResponse.DailyWord;
			dayOfYear = lResponse.DayOfYear;
			// Expiry is measured from the current network time plus the seconds the server reports
			// as left.
			expiry = EvneDor.FuzzNetTime.UtcNow.AddSeconds(lResponse.SecondsRemaining);

			isNewWord = true;

			SetDailyWord(word, dayOfYear, expiry, isNewWord);
		}
		else if(lGenerateFallbackHint)
		{
			dayOfYear = EvneDor.FuzzNetTime.UtcNow.DayOfYear;
			// The fallback word lasts until 23:59:59 local time today, converted to UTC for
			// storage.
			expiry = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59).ToUniversalTime();

			int wordIndex;
			User.Instance.GetSetting("DailyWord.FallbackWordId", out wordIndex);
			// Cycles through the fallback list. For example, a saved index of 4 with 5 entries
			// gives (4+1)%5 = 0, the first word.
			wordIndex = (wordIndex+1) % HTR2GlobalConfig.Instance.DailyWordFallbacks.Length;
			User.Instance.SetSettingCloud("DailyWord.FallbackWordId", wordIndex);
			word = HTR2GlobalConfig.Instance.DailyWordFallbacks[wordIndex];

			isNewWord = true;

			SetDailyWord(word, dayOfYear, expiry, isNewWord);
		}
	}

	/// <summary>
	/// Shared end point for every word source. For a new word it settles the streak and clears
	/// today's state; for a cached word it restores progress. It then persists the word, day and
	/// expiry that HandleResponse's cache branch reads back.
	/// </summary>
	private void SetDailyWord(string lWord, int lDayOfYear, DateTime lExpiryDate, bool lIsNewWord)
	{
		// Reloads the saved streak index on every call, using 0 when none is stored.
		if(!User.Instance.GetSetting("DailyWord.DailyChallengeIndex", out DailyChallengeIndex))
		{
			DailyChallengeIndex = 0;
		}

		CurrentWord = lWord;
		WordDayOfYear = lDayOfYear;
		WordExpiryTimeUTC = lExpiryDate;
		m_wordReady = true;

		if(lIsNewWord)
		{
			// Clears the daily prize flag read by HasRewardBeenGiven.
			User.Instance.SetSetting(REWARDED_KEY, false);

			MetricsManager.LogEventWithParameters("Daily Word",new Dictionary<string, string>{{"Start","1"}});

			bool wasComplete;
			if(!User.Instance.GetSetting("DailyWord.LastComplete", out wasComplete))
			{
				wasComplete = false;
			}

			long lastCompleteTime;
			if(!User.Instance.GetSetting("DailyWord.LastCompleteTime", out lastCompleteTime))
			{
				lastCompleteTime =  0;
			}

			// if the user is predicted to have completed yesterdays we extend the streak 
			// predication instead of server time because when the streak goes for a few hours 
			// without completing then it becomes some what unobtainable
			if(wasComplete && lastCompleteTime + 86400000L > EvneDor.FuzzNetTime.DateTimeToEpoch(EvneDor.FuzzNetTime.UtcNow))
			{
				DailyChallengeIndex++;
				User.Instance.SetSettingCloud("DailyWord.DailyChallengeIndex", DailyChallengeIndex);

				// unlock any that we skipped
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallengeTriple(DailyChallengeIndex, "Rank{0}_WordWizard");
			}
			else
			{
				// Logs the length of the streak that is ending before it is reset.
				MetricsManager.LogEventWithParameters("Daily Word",new Dictionary<string, string>{{"Streak",DailyChallengeIndex.ToString()}});

				DailyChallengeIndex = 0;
				User.Instance.SetSettingCloud("DailyWord.DailyChallengeIndex", DailyChallengeIndex);
			}

			m_letterProgress = 0;
			User.Instance.SetSettingCloud("DailyWord.LastComplete", false);
			User.Instance.SetSettingCloud("DailyWord.Current.Progress", m_letterProgress);

			// Clears the boss unlock that finishing the previous word granted.
			User.Instance.SetSettingCloud("BossUnlocked", false);
		}
		else
		{
			User.Instance.GetSetting("DailyWord.Current.Progress", out m_letterProgress);
		}

		// Caps letter pickups at the word length, so a 5-letter word allows at most 5 pickups.
		PlaceholderPickupMgr.Instance.OverrideMaxPickups(ePickups.LetterPickup, CurrentWord.Length);

		User.Instance.SetSettingCloud("DailyWord.Current.Word", CurrentWord);
		User.Instance.SetSettingCloud("DailyWord.Current.DayOfYear", WordDayOfYear);
		User.Instance.SetSettingCloud("DailyWord.Current.ExpiryDateUTC", EvneDor.FuzzNetTime.DateTimeToEpoch(WordExpiryTimeUTC));

		Debug.Log(string.Format("[DailyWord] Word Loaded Word:{0} DayOfYear:{1} ExpiresUTC:{2}", CurrentWord, WordDayOfYear, WordExpiryTimeUTC));
	}

	public string CurrentWord
	{
		get
		{
			return m_currentWord;
		}
		set
		{
			m_currentWord = value;
		}
	}

	public int Progress { get { return m_letterProgress; } }

	public int DailyChallengeDaysCompleted
	{
		get
		{
			if(TodayComplete)
			{
				// Counts today as done once every letter is in. For example, index 3 with the word
				// complete gives 4.
				return DailyChallengeIndex + 1;
			}
			return DailyChallengeIndex;
		}
	}

	public int WordDayOfYear
	{
		get
		{
			return m_WordDayOfYear;
		}
		private set
		{
			m_WordDayOfYear = value;
		}
	}

	public bool TodayComplete { get { return !WordActive && WordAvailable; } }
	/// <summary>
	/// Returns false when no word is loaded, so CurrentWord is only read once a word has been set.
	/// </summary>
	public bool WordActive { get { if(!WordAvailable) return false; return m_letterProgress < CurrentWord.Length; } }
	public bool WordAvailable { get { return m_wordReady; } }

	public DateTime WordExpiryTimeUTC
	{
		get;
		set;
	}

	public bool HasRewardBeenGiven
	{
		get
		{
			bool value = false;
			User.Instance.GetSetting(REWARDED_KEY, out value);
			return value;
		}
	}

	/// <summary>
	/// Wraps the collected prefix in a colour tag and separates letters with spaces. For example,
	/// "CAT" with progress 2 gives "[FAB600]C A [-]T ".
	/// </summary>
	private string WordToHUD(string currentWord)
	{
		bool colouring = false;
		StringBuilder sb = new StringBuilder();
		for(int i=0; i<currentWord.Length; i++)
		{
			
			if(!colouring && m_letterProgress > i)
			{
				sb.Append("[FAB600]");
				colouring = true;
			}
			else if( colouring && m_letterProgress <= i)
			{
				sb.Append("[-]");
				colouring = false;
			}

			sb.Append(currentWord[i]+" ");
		}

		return sb.ToString();
	}

	public char GetCurrentLetter()
	{
		// Needs progress below the word length, which WordActive checks. At full progress the
		// index is past the end and string indexing throws.
		return CurrentWord[m_letterProgress];
	}

	internal void LetterCollected()
	{
		// Guards against extra pickups after the word is finished, leaving progress and toasts
		// unchanged.
		if(m_letterProgress >= CurrentWord.Length)
		{
			MoonBug.LogError(string.Format("[DailyWord] Already collected all letters for todays word. Progress: {0} Word: {1}", m_letterProgress, CurrentWord));
			return;
		}

		m_CollectedThisRun = true;

		m_letterProgress++;
		MoonBug.Log("[DailyWord] Current word progress : " + CurrentWord.Substring(0, m_letterProgress));

		var currentWord = CurrentWord;
		var wordComplete = (m_letterProgress >= CurrentWord.Length);

		// The toast shows the collected prefix, then a colour tag before the remaining letters.
		// For example, "CAT" after the first pickup becomes "C[ffffff01]AT". The completion sound
		// plays only on the last letter.
		ToastManager.Instance.QueueToast(ToastMessageData.CreateDailyWord(
			              currentWord.Substring(0, m_letterProgress) + "[ffffff01]" + currentWord.Substring(m_letterProgress), 
			              currentWord, 
			              null, 
			              (wordComplete) ? m_WordCompleteSound : null));

		// Saved after each letter so SetDailyWord can restore progress for a cached word.
		User.Instance.SetSettingCloud("DailyWord.Current.Progress", m_letterProgress);

		if(wordComplete)
		{
			MetricsManager.LogEventWithParameters("Daily Word",new Dictionary<string, string>{{"Complete","1"}});
			
			ToastManager.Instance.QueueToast(ToastMessageData.CreateMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.BossUnlocked), null, null, m_BossUnlockSound));

			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_completeDailyChallenge, 1);

			if(OnWordComplete != null)
			{
				OnWordComplete();
			}
		}
	}

	public int GetRewardValue()
	{
		// Only reward type 0 has a numeric value here; any other type returns -1.
		if(GameController.Instance.dailyRewards[DailyChallengeIndexSafe].rewardType == 0)
		{
			return GameController.Instance.dailyRewards[DailyChallengeIndexSafe].quantity;
		}
		return -1;
	}

	public void ResetPerRunValues()
	{
		m_CollectedThisRun = false;
	}

	private void ApplicationPause(bool pauseState)
	{
		// if not pausing then check if we need to update our cached daily word
		if(!pauseState)
		{
			GetWordFromServer();
		}
	}

	public string GetDailyChallengeTimeRemain()
	{
		// Reads the expiry through the singleton rather than this, then formats the remaining time
		// with the localised template.
		TimeSpan difference = LetterPickupManager.Instance.WordExpiryTimeUTC - EvneDor.FuzzNetTime.UtcNow;
		return String.Format(LocalisationManager.Instance.GetLocalisation("DailyChallenge_TimeVar"), difference.ToReadableString(false, true));
	}
}

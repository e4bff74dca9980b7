using UnityEngine;
using System.Collections.Generic;

public class ThemeSelectState : EndlessStateBase
{
	public enum eState
	{
		DequeueingTrack, // Waits until all other states placed in queue are dequeued
		TunnelSelect // Selection phase after transitional track has been dequeued
	}

	public enum Mode
	{
		None = -1,

		ThemeTransition = 0,
		BossUnlocked,
		BossNormal
	}

	protected ThemeSelectStateData data;

	[SerializeField]
	float transitionLength;
	Mode mode;
	Mode forceMode;
	eState state;

	bool bossStartPending;
	int lastShownBossDay;

	System.Action<EndlessThemeDescriptor> themeSelectedAction;

	Dictionary<ResourceMan.Context, AssetPool> tunnelEntrancePools = new Dictionary<ResourceMan.Context, AssetPool>();

	EndlessThemeDescriptor startTheme;

	class TunnelData
	{
		public EndlessThemeDescriptor themeDescriptor;
		public ResourceMan.Context themeContext;
	}

	TunnelData[] allTunnelData; // list of selectable themes
	TunnelData[] chosenTunnelData; // currently chosen themes to be offered for selection

	/// <summary>
	/// Shared across instances and built once per process, so choices rotate through every theme
	/// across all runs.
	/// </summary>
	static List<EndlessThemeDescriptor> m_GlobalThemeQueue = null; // a list of theme descriptors shared across entire game
	static int m_GlobalThemeQueueRequests = 0; // amount of theme requests since last full queue shuffle

	/// <summary>
	/// Grab the next theme when we load a new track transitional track, i.e. pick the next unique theme descriptor.
	/// If fails to find a theme keep grabbing from the queue until it loops around again.
	/// </summary>
	public static EndlessThemeDescriptor GetNextThemeFromGlobalQueue(EndlessThemeDescriptor lCurrentTheme)
	{
		for (int i = 0; i < m_GlobalThemeQueue.Count; i++)	
		{
			EndlessThemeDescriptor themeDescriptor = m_GlobalThemeQueue[i];
			// Skips the current theme unless it is the only entry, so a one-theme package can
			// still return it.
			if (m_GlobalThemeQueue.Count > 1 && themeDescriptor.themeIndex == lCurrentTheme.themeIndex && themeDescriptor.subThemeIndex == lCurrentTheme.subThemeIndex)
				continue;

			if (!ThemeManager.Instance.IsThemeDescriptorAvailable(themeDescriptor))
				continue;
			
			// Move it to the back of the queue and return it.
			m_GlobalThemeQueue.RemoveAt(i);
			m_GlobalThemeQueue.Add(themeDescriptor);
			
			// Increment request count.
			m_GlobalThemeQueueRequests++;

			// If we have looped and requested a big enough amount to shuffle, shuffle it.
			if (m_GlobalThemeQueueRequests >= m_GlobalThemeQueue.Count)
			{
				Random_Shuffle.Shuffle(m_GlobalThemeQueue);
				m_GlobalThemeQueueRequests = 0;
			}

			return themeDescriptor;
		}

		// Falls back to the current theme when no other entry is available.
		return lCurrentTheme;
	}

	// initialises the queue with all available themes
	static void InitialiseGlobalThemeQueue(EndlessThemePackage pPackage)
	{
		if (m_GlobalThemeQueue == null)
		{
			m_GlobalThemeQueue = new List<EndlessThemeDescriptor>();

			for (int theme = 0; theme < pPackage.themes.Length; theme++)
			{
				EndlessTheme thm = pPackage.themes[theme];
				for (int sub = 0; sub < thm.subThemes.Length; sub++)
				{
					EndlessThemeDescriptor themeDescriptor = EndlessThemeDescriptor.CreateTheme(theme, sub);
					m_GlobalThemeQueue.Add(themeDescriptor);
				}
			}

			// shuffle the queue just once
			Random_Shuffle.Shuffle(m_GlobalThemeQueue);
		}
	}

	public void Initialise(EndlessTrackController pTarget, EndlessStateStack pStateStack, ThemeSelectStateData pData)
	{
		base.Initialise(pTarget, pStateStack);

		data = pData;
		transitionLength = -1.0f;

		EndlessThemePackage lPackage = pTarget.themePackage;

		InitialiseGlobalThemeQueue(lPackage);

		// build up a list of all themes
		List<TunnelData> lTunnelData = new List<TunnelData>();
		for(int theme = 0; theme < lPackage.themes.Length; theme++)
		{
			EndlessTheme thm = lPackage.themes[theme];
			for(int sub = 0; sub < thm.subThemes.Length; sub++)
			{
				EndlessSubTheme lSubTheme = thm.subThemes[sub];

				TunnelData lData = new TunnelData();
				lData.themeDescriptor = EndlessThemeDescriptor.CreateTheme(theme, sub);
				lData.themeContext = lSubTheme.themeContext;
				lTunnelData.Add(lData);
			}
		}

		// logic currently requires at least two options
		if(lTunnelData.Count == 0)
		{
			Debug.LogError("expected at least 1 theme");
		}
		else if(lTunnelData.Count == 1)
		{
			// A lone theme is duplicated so both tunnels have data and index 1 stays valid.
			lTunnelData.Add(lTunnelData[0]);
		}

		allTunnelData = lTunnelData.ToArray();
	}

	public void OnDestroy()
	{
		allTunnelData = chosenTunnelData = null;
	}

	TunnelData GetTunnelDataForDescriptor(EndlessThemeDescriptor pDesciptor)
	{
		for(int i = 0; i < allTunnelData.Length; ++ i)
		{
			EndlessThemeDescriptor lDescriptor = allTunnelData[i].themeDescriptor;
			if(lDescriptor.themeIndex == pDesciptor.themeIndex &&
			   lDescriptor.subThemeIndex == pDesciptor.subThemeIndex)
			{
				return allTunnelData[i];
			}
		}

		return null;
	}

	public void PushState(float pTransitionLength, EndlessThemeDescriptor pStartTheme, System.Action<EndlessThemeDescriptor> pOnThemeSelected, Mode pForceMode = Mode.None)
	{
		transitionLength = pTransitionLength;
		startTheme = pStartTheme;

		// The two slots are filled by successive queue pulls, so they usually differ; either may
		// be null if the descriptor is missing from allTunnelData.
		chosenTunnelData = new TunnelData[2];
		for(int i = 0; i < chosenTunnelData.Length; ++ i)
		{
			var lNewThemeDescriptor = GetNextThemeFromGlobalQueue(pStartTheme);
			chosenTunnelData[i] = GetTunnelDataForDescriptor(lNewThemeDescriptor);
		}

		forceMode = pForceMode;
		themeSelectedAction = pOnThemeSelected;
		stateStack.PushState(this);
	}

	public override void OnPush()
	{
		base.OnPush();
		state = eState.DequeueingTrack;
		mode = Mode.None;
		bossStartPending = false;

		ThemeSelectTrigger.OnThemeSelected += OnTunnelEntered;
		ThemeSelectTrigger.OnBossSelected += OnBossSelected;
		ThemeTunnelPlaceholder.GetTunnelEntranceModelPrefabFunc += GetTunnelEntranceModelPrefab;
	}

	public override void OnPop()
	{
		base.OnPop();
		ThemeSelectTrigger.OnThemeSelected -= OnTunnelEntered;
		ThemeSelectTrigger.OnBossSelected -= OnBossSelected;
		ThemeTunnelPlaceholder.GetTunnelEntranceModelPrefabFunc -= GetTunnelEntranceModelPrefab;
		themeSelectedAction = null;
	}

	// currently just yields until the track queue has been read up
	protected override bool EnqueueTracks()
	{
		// Waits until the queue is fully drained before the entry tracks go in.
		if(state == eState.DequeueingTrack && target.trackQueue.count == 0)
		{
			int lTrackShortageAhead = GetTrackShortageAhead();
			if(lTrackShortageAhead > 0)
			{
				AddTransitionEntryTracks();
				return false; // don't yield
			}
		}

		return true; // yield until the track count is back up high enough
	}

	static readonly string kKey_LastBossUnlockedDay = "Endless.ThemeTransitionState.lastBossUnlockedDay";

	/// <summary>
	/// Each key is deleted through User when it exists, otherwise straight from PlayerPrefs.
	/// </summary>
	static string[] kBossUnlockKeys = { "DailyWord.Current.DayOfYear", "DailyWord.Current.Progress", kKey_LastBossUnlockedDay, "DailyWord.LastComplete", "BossUnlocked" };

	public static void ResetLetterPickups()
	{
		// Clear everything but ScyllaStatus
		for (int i = 0; i < kBossUnlockKeys.Length; i++)
		{
			if (SingletonMonoBehaviour<User>.Instance != null)
			{
				SingletonMonoBehaviour<User>.Instance.DeleteKey(kBossUnlockKeys[i]);
			}
			else
			{
				PlayerPrefs.DeleteKey(kBossUnlockKeys[i]);
			}
		}
	}

	public static Mode GetPendingMode()
	{
		// Boss mode is offered only once per run and only when Scylla is unlocked.
		if (SingletonMonoBehaviour<Scylla>.Instance.IsUnlocked() && SingletonMonoBehaviour<GameController>.Instance.BossPlayCounterThisRun == 0)
		{	
			int lastUnlockedDay;
			if (!SingletonMonoBehaviour<User>.Instance.GetSetting(kKey_LastBossUnlockedDay, out lastUnlockedDay))
				lastUnlockedDay = -1;

			// Same day as the stored value means the unlock was already shown, so the plain boss
			// entry is used.
			if (lastUnlockedDay == LetterPickupManager.Instance.WordDayOfYear)
				return Mode.BossNormal;
			else
				return Mode.BossUnlocked;
		}
		else
		{
			return Mode.ThemeTransition;
		}
	}

	// once all other track states have finished, this will add the theme select tracklist into the queue
	void AddTransitionEntryTracks()
	{
		if(forceMode == Mode.None)
		{
			mode = GetPendingMode();
		}
		else
		{
			mode = forceMode;
		}

		EndlessTrackCriteriaData lEntryPath;
		switch(mode)
		{
			case Mode.BossNormal: lEntryPath = data.entryTrackBoss; break;
			case Mode.BossUnlocked: lEntryPath = data.entryTrackBossUnlocked; break;
			case Mode.ThemeTransition: lEntryPath = data.entryTrackTransitionOnly; break;
			default: lEntryPath = data.entryTrackTransitionOnly; break;
		}

		int lTrackIndex = 0;
		target.EnqueueTrack(ref lTrackIndex, new EndlessTrackNodeData { themeDescriptor = startTheme, renderTransitionEffectName = target.themePackage.transition.effectsName },
			lEntryPath);

		state = eState.TunnelSelect;
	}

	public void OnThemeSelect(Collider lCollider)
	{
		// Colliders are told apart by their last character; any other name falls back to tunnel 0.
		if (lCollider.name.EndsWith("0"))
		{
			OnTunnelEntered(0);
		}
		else if (lCollider.name.EndsWith("1"))
		{
			OnTunnelEntered(1);
		}
		else
		{
			OnTunnelEntered(0);
		}
	}

	void SaveShownBossDay()
	{
		// Recorded only for unforced BossUnlocked runs, so a forced mode never marks the day as
		// shown.
		if (forceMode == Mode.None && mode == Mode.BossUnlocked)
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting(kKey_LastBossUnlockedDay, LetterPickupManager.Instance.WordDayOfYear);
		}
	}

	public void OnTunnelEntered(int pTunnelId)
	{
		// handle saving boss unlocked status
		SaveShownBossDay();
		
		var lData = chosenTunnelData[pTunnelId];
		
		// -1 is the sentinel set in Initialise.
		if(transitionLength == -1.0f)
		{
			Debug.LogError("[Track] transitionLength has not been set. It should be set when pushed.", gameObject);
		}

		// bend track towards target track

		TrackCurveAnimator lAnimator = SingletonMonoBehaviour<CameraController>.Instance.trackCurveAnimator;
		// Tunnel 0 bends negative and tunnel 1 positive in the yz plane.
		lAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.yz, (pTunnelId == 0 ? -1 : 1) * lData.themeDescriptor.GetSubTheme(target.themePackage).maxCurvedWorldBendYZ);
		EndlessThemeTransition lThemeTransition = target.themePackage.transition;

		TrackCurveAnimator.BendState lXZState = lAnimator.GetBendState(TrackCurveAnimator.BendPlane.xz);
		// True when the current xz bend and the target bend have the same sign.
		bool lNeedOpposingTurn = (lXZState.bend > 0.0f) == (lData.themeDescriptor.GetSubTheme(target.themePackage).curvedWorldBendXZ > 0.0f);
		// turn in the opposite direction first to correctly spin the track 360 degrees even if originally bending the same way as we need to bend
		if(lNeedOpposingTurn)
		{
			lAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.xz, lXZState.bend > 0.0f ? lThemeTransition.curveBendXZMin : lThemeTransition.curveBendXZMax);
			lAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.xz, lXZState.bend > 0.0f ? lThemeTransition.curveBendXZMax : lThemeTransition.curveBendXZMin);
		}
		else
		{
			lAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.xz, lXZState.bend > 0.0f ? lThemeTransition.curveBendXZMax : lThemeTransition.curveBendXZMin);
			lAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.xz, lXZState.bend > 0.0f ? lThemeTransition.curveBendXZMin : lThemeTransition.curveBendXZMax);
		}
		lAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.xz, lData.themeDescriptor.GetSubTheme(target.themePackage).curvedWorldBendXZ);

		if(themeSelectedAction != null)
		{
			themeSelectedAction(lData.themeDescriptor);
		}

		// reset state back to the transition, select debounce after we get onto the track
		stateStack.PopState();

		// init load state data
		target.themeLoadState.PushState(transitionLength, pTunnelId == 0, startTheme, lData.themeDescriptor, data.entryTrackOutputOffsets[pTunnelId]);
	}

	public override void UpdateStateForeground()
	{
		base.UpdateStateForeground();

		// Boss starts here on the foreground update, not inside the trigger callback.
		if(bossStartPending)
		{
			SaveShownBossDay();
			SingletonMonoBehaviour<GameController>.Instance.StartBoss();

			// reset the curve as we don't transition to a theme
			SingletonMonoBehaviour<CameraController>.Instance.trackCurveAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.xz, 0.0f);

			// reset state back to the transition, select debounce after we get onto the track
			stateStack.PopState();

			bossStartPending = false;
		}
	}

	public void OnBossSelected()
	{
		bossStartPending = true;
	}

	GameObject GetTunnelEntranceModelPrefab(int pTunnelId)
	{
		GameObject lModel = ResourceMan.ResMan.Instance.LoadObjectWithContext<GameObject>(chosenTunnelData[pTunnelId].themeContext, data.entranceModelPath);
		if(lModel == null)
		{
			Debug.LogError(string.Format("Expected Theme Tunnel entrance in theme {0} at path: {1}", chosenTunnelData[pTunnelId].themeContext, data.entranceModelPath));
		}

		return lModel;
	}

}

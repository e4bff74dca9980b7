/*
 * The expected call order is Initialise, then PushState (whose OnPush resets the run flags), then
 * AddStartingTracks or AddStartingTracksDebug. Until Begin runs, EnqueueTracks reports waiting and
 * queues nothing. After that, each foreground update tops the queue up with zone pieces.
 * m_TransitionPending links PushThemeSelect to OnGainFocus, so that the next transition distance
 * is drawn from the distance reached when this state is back on top.
 */
using System;
using UnityEngine;

/// <summary>
/// The bottom state of the endless track: queues the starting tracks (with the tutorial pieces until
/// the tutorial is complete), then pieces of the current theme zone by zone, and once the tutorial is
/// done pushes the theme select after a random transition distance. The theme in use is saved in the
/// user's settings.
/// </summary>
public class EndlessState : EndlessStateBase
{
	private const string kKey_ThemeIndex = "Endless.SavedTheme.ThemeIndex";
	private const string kKey_SubThemeIndex = "Endless.SavedTheme.SubThemeIndex";

	public enum StartMode
	{
		TutorialOnly,
		KeepThemeOnly,
	}

	public enum DebugStartMode
	{
		None,
		StartTrack,
		ThemeTransition,
		Boss,
	}

	[Serializable]
	public class DebugStartData
	{
		[Tooltip("Queued after the starting track in StartTrack mode")]
		public EndlessTrackCriteriaData startTrack = new EndlessTrackCriteriaData();
	}

	private EndlessStateData data;
	private bool m_Started;
	private bool m_InTutorial;
	private float m_TutorialEndZ;
	private bool m_TransitionPending;
	private float m_TransitionDistance;
	private int m_ZoneIndex;
	private float m_ZoneLengthQueued;

	public EndlessThemeDescriptor currentTheme { get; private set; }

	public static bool TryGetSavedTheme(EndlessThemePackage pPackage, out EndlessThemeDescriptor pTheme)
	{
		User lUser = SingletonMonoBehaviour<User>.Instance;
		int lThemeIndex;
		int lSubThemeIndex;
		// Both settings must exist and lie within the package's theme and sub-theme arrays.
		if (lUser.GetSetting(kKey_ThemeIndex, out lThemeIndex) && lUser.GetSetting(kKey_SubThemeIndex, out lSubThemeIndex)
			&& lThemeIndex >= 0 && lThemeIndex < pPackage.themes.Length
			&& lSubThemeIndex >= 0 && lSubThemeIndex < pPackage.themes[lThemeIndex].subThemes.Length)
		{
			pTheme = EndlessThemeDescriptor.CreateTheme(lThemeIndex, lSubThemeIndex);
			return true;
		}
		// Also used when stored indices are out of range, for example after the package has
		// shrunk.
		pTheme = GetDefaultThemeDescriptor();
		return false;
	}

	public static void SaveTheme(EndlessThemeDescriptor pTheme)
	{
		SingletonMonoBehaviour<User>.Instance.SetSetting(kKey_ThemeIndex, pTheme.themeIndex);
		SingletonMonoBehaviour<User>.Instance.SetSetting(kKey_SubThemeIndex, pTheme.subThemeIndex);
	}

	public static EndlessThemeDescriptor GetDefaultThemeDescriptor()
	{
		return EndlessThemeDescriptor.CreateTheme(0, 0);
	}

	public void Initialise(EndlessTrackController pTarget, EndlessStateStack pStateStack, EndlessStateData pData)
	{
		base.Initialise(pTarget, pStateStack);
		data = pData;
	}

	public void PushState(EndlessThemeDescriptor pTheme)
	{
		currentTheme = pTheme;
		stateStack.PushState(this);
	}

	public override void OnPush()
	{
		base.OnPush();
		// m_Started false makes EnqueueTracks yield until the starting tracks have been placed.
		m_Started = false;
		m_InTutorial = false;
		m_TransitionPending = false;
		m_ZoneIndex = 0;
		m_ZoneLengthQueued = 0.0f;
	}

	/// <summary>
	/// The speed level increase is the time into the speed ramp the run starts at.
	/// </summary>
	public void AddStartingTracks(StartMode pMode, float pSpeedLevelIncrease)
	{
		target.StartRunTime(pSpeedLevelIncrease);
		EnqueueStartTrack(data.startTrackCriteria);
		if (pMode == StartMode.TutorialOnly)
		{
			for (int i = 0; i < data.tutorialTracks.sections.Length; ++i)
			{
				int lTrackIndex = 0;
				// Uses the default maximum of one piece, so each tutorial section queues at most
				// one piece.
				target.EnqueueTrack(ref lTrackIndex, new EndlessTrackNodeData { themeDescriptor = currentTheme }, data.tutorialTracks.sections[i]);
			}
		}
		Begin();

		if (pMode == StartMode.TutorialOnly)
		{
			m_InTutorial = true;
			// Read after Begin has placed every queued piece, so the builder's end is the end of
			// the tutorial pieces.
			m_TutorialEndZ = target.builder.endPosition.z;
		}
	}

	public void AddStartingTracksDebug(DebugStartData pDebugData, float pSpeedLevelIncrease, DebugStartMode pMode)
	{
		target.StartRunTime(pSpeedLevelIncrease);
		EnqueueStartTrack(data.startTrackCriteria);
		if (pMode == DebugStartMode.StartTrack)
		{
			EnqueueStartTrack(pDebugData.startTrack);
		}
		Begin();

		if (pMode == DebugStartMode.ThemeTransition)
		{
			PushThemeSelect(ThemeSelectState.Mode.ThemeTransition);
		}
		else if (pMode == DebugStartMode.Boss)
		{
			PushThemeSelect(ThemeSelectState.Mode.BossNormal);
		}
	}

	public override void OnGainFocus()
	{
		base.OnGainFocus();
		// Set by PushThemeSelect. Without it, m_TransitionDistance would stay reached and the
		// theme select would be pushed again at once.
		if (m_TransitionPending)
		{
			m_TransitionPending = false;
			ScheduleTransition();
		}
	}

	public override void UpdateStateForeground()
	{
		base.UpdateStateForeground();

		GameController lGame = SingletonMonoBehaviour<GameController>.Instance;
		// Running off the end of the tutorial pieces completes the tutorial.
		if (m_InTutorial && SingletonMonoBehaviour<MiderelController>.Instance.GetMiderelCollisionFront().z > m_TutorialEndZ)
		{
			m_InTutorial = false;
			lGame.tutorialComplete = true;
		}

		// The theme select is pushed only after the tutorial is complete, while the game is in the
		// Endless state, and once the runner's unscaled distance reaches the scheduled distance.
		if (m_Started && lGame.tutorialComplete && lGame.state == GameController.State.Endless
			&& SingletonMonoBehaviour<MiderelController>.Instance.DistanceUnscaled >= m_TransitionDistance)
		{
			PushThemeSelect(ThemeSelectState.Mode.None);
		}
	}

	protected override bool EnqueueTracks()
	{
		if (!m_Started)
		{
			return true;
		}
		// With an empty queue this is 2, so two zone pieces are queued.
		int lShortage = GetTrackShortageAhead();
		for (int i = 0; i < lShortage; ++i)
		{
			EnqueueZoneTrack();
		}
		return false;
	}

	private void Begin()
	{
		TryDequeueTracks();
		m_Started = true;
		ScheduleTransition();
	}

	private void ScheduleTransition()
	{
		// At distance 1000 with a range of 500 to 800, the transition falls between 1500 and 1800.
		m_TransitionDistance = SingletonMonoBehaviour<MiderelController>.Instance.DistanceUnscaled
			+ UnityEngine.Random.Range(data.intialTransitionDistanceMin, data.intialTransitionDistanceMax);
	}

	private void PushThemeSelect(ThemeSelectState.Mode pForceMode)
	{
		// Only the first entry's length is used, and 0 when there are none.
		float lTransitionLength = data.transitionDimensions.Length > 0 ? data.transitionDimensions[0].transitionLength : 0.0f;
		m_TransitionPending = true;
		target.themeSelectState.PushState(lTransitionLength, currentTheme, OnThemeSelected, pForceMode);
	}

	private void OnThemeSelected(EndlessThemeDescriptor pTheme)
	{
		currentTheme = pTheme;
	}

	/// <summary>
	/// A starting piece also starts the theme's effects.
	/// </summary>
	private void EnqueueStartTrack(EndlessTrackCriteriaData pCriteria)
	{
		int lTrackIndex = 0;
		target.EnqueueTrack(ref lTrackIndex, new EndlessTrackNodeData
			{
				themeDescriptor = currentTheme,
				renderTransitionEffectName = currentTheme.GetSubTheme(target.themePackage).effectsName
			}, pCriteria);
	}

	/// <summary>
	/// Zones take turns: a zone's pieces are queued until its approximate length is reached.
	/// </summary>
	private void EnqueueZoneTrack()
	{
		EndlessTrackCriteriaData lCriteria = new EndlessTrackCriteriaData();
		lCriteria.trackCatsRequire = TrackCategory.Standard;
		// Zones are chosen in turn by index modulo the count. With no zones, pieces require only
		// the Standard category and the index never advances.
		ZoneDimensions lZone = data.zoneDimensions.Count > 0 ? data.zoneDimensions[m_ZoneIndex % data.zoneDimensions.Count] : null;
		if (lZone != null)
		{
			lCriteria.laneItemsRequire = lZone.laneItemsRequire;
			lCriteria.laneItemsExclude = lZone.laneItemsExclude;
		}

		int lTrackIndex = 0;
		m_ZoneLengthQueued += target.EnqueueTrack(ref lTrackIndex, new EndlessTrackNodeData { themeDescriptor = currentTheme }, lCriteria);
		// With an approximate zone length of 100 and pieces of 40, the zone changes after three
		// pieces (120). The 20 of overshoot is not carried over.
		if (lZone != null && m_ZoneLengthQueued >= lZone.approxZoneLength)
		{
			m_ZoneIndex++;
			m_ZoneLengthQueued = 0.0f;
		}
	}
}

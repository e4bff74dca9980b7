using UnityEngine;
using System.Collections.Generic;

// Fades out and loads a new theme.
public class ThemeLoadState : EndlessStateBase
{
	/// <summary>
	/// Distance in track units the runner must be past the start of the current transition node
	/// before the old track is culled; BeginFade also places the runner this far into the new
	/// lead-in.
	/// </summary>
	const float kTrackVisibleDistanceBehind = 20.0f;

	/// <summary>
	/// Steps run in declaration order, except that FadeOut is never entered by BeginState or
	/// UpdateStateForeground.
	/// </summary>
	enum State
	{
		None = -1,

		WaitForPrevThemeFinish, // wait for untl the transitional track has finished
		FadeOut, // fade everything out
		Load, // execute the actual theme load operations (takes several frames)
		AddTunnelTracks // adds tracks leading into the tunnel
	}

	[Tooltip("When enabled, after every build step intialising the pools it will pause unity. Useful to check that not too many objects are being instantiated at once")]
	[SerializeField] bool debugBreakOnLoadFrames;

	ThemeLoadStateData data;

	float transitionLength;
	bool useLeftTunnelTrack;
	EndlessThemeDescriptor unloadTheme;
	EndlessThemeDescriptor loadTheme;

	Vector2 initialTrackOffset;
	float repeatTrackLengthAdded;

	State state;
	State nextState;

	ChangeThemeOperation loadOperation;
	System.Action finishLoadAction;
	bool gameExiting;
	YieldTimer loadYieldTimer;
	EndlessTrackCriteriaData repeatTrackCriteria;

	public bool isPauseScreenBlocked
	{
		get; private set;
	}

	public void Initialise(EndlessTrackController pTarget, EndlessStateStack pStateStack, ThemeLoadStateData pData)
	{
		base.Initialise(pTarget, pStateStack);

		data = pData;

		// None in both fields means nothing runs until OnPush requests WaitForPrevThemeFinish.
		state = nextState = State.None;
	}

	public void PushState(float pTransitionLength, bool pUseLeftTunnelTrack, EndlessThemeDescriptor pUnloadTheme, EndlessThemeDescriptor pLoadTheme, Vector2 pInitialTrackOffset)
	{
		transitionLength = pTransitionLength;
		useLeftTunnelTrack = pUseLeftTunnelTrack;
		unloadTheme = pUnloadTheme;
		loadTheme = pLoadTheme;
		initialTrackOffset = pInitialTrackOffset;
		// Reset per push, because the exit sequence subtracts this from transitionLength to size
		// the last filler run.
		repeatTrackLengthAdded = 0.0f;
		state = nextState = State.None;
		loadOperation = null;

		stateStack.PushState(this);
	}

	public override void OnPush()
	{
		base.OnPush();
		finishLoadAction = null;
		gameExiting = false;
		isPauseScreenBlocked = false;
		repeatTrackCriteria = null;

		// Registered here and removed in OnPop, so a quit during Load waits for the load to end
		// first.
		SingletonMonoBehaviour<GameController>.Instance.RegisterGameExitDelegate(OnGameExitStarted);

		SetNextState(State.WaitForPrevThemeFinish);
	}

	public override void OnPop()
	{
		SingletonMonoBehaviour<GameController>.Instance.DeRegisterGameExistDelegate(OnGameExitStarted);
		isPauseScreenBlocked = false;
		base.OnPop();
	}

	/// <summary>
	/// Outside Load the exit may go ahead at once; during Load the callback is held and fired from
	/// EndState(Load).
	/// </summary>
	void OnGameExitStarted(System.Action pOnDelegateReadyForExit)
	{
		if(state == State.Load)
		{
			finishLoadAction = pOnDelegateReadyForExit;
			// Modify yield timing to a max time so it doesn't take a long time to yield as we quit. (YieldCoroutine will use faster timing).
			loadYieldTimer.maxProcessTime = data.fadedOutYieldTime;
			gameExiting = true;
		}
		else
		{
			pOnDelegateReadyForExit();
		}
	}

	void SetNextState(State pNewState)
	{
		nextState = pNewState;
	}

	/// <summary>
	/// Runs once on entry to a state, from ChangeState at the end of a foreground update.
	/// </summary>
	void BeginState(State pNewState)
	{
		switch(pNewState)
		{
		case State.WaitForPrevThemeFinish:
		{
			int lTrackIndex = 0;
			target.EnqueueTrack(ref lTrackIndex, new EndlessTrackNodeData {themeDescriptor = EndlessThemeDescriptor.CreateTransition()},
				useLeftTunnelTrack ? data.tunnelTrackLeft.leadInTrack : data.tunnelTrackRight.leadInTrack);

			// An index still at 0 means no track matched the criteria; the offset is only applied
			// to a track that was actually queued.
			if(lTrackIndex != 0)
			{
				target.trackQueue[target.trackQueueCount - 1].trackOffset = initialTrackOffset;
			}
			else
			{
				Debug.LogError("[ThemeLoadState] Did not find any track for ThemeLoadStateData leading track " + (useLeftTunnelTrack ? "Left" : "Right") + " Data:" + data.name, data.gameObject);
			}
		}
		break;

		case State.Load:
			// The theme is saved before the load starts, not after it completes.
			EndlessState.SaveTheme(loadTheme);
			loadYieldTimer = new YieldTimer(data.realTimeYieldTime);
			loadOperation = new ChangeThemeOperation(unloadTheme, loadTheme, target.themePackage, target, loadYieldTimer, delegate()
                {
					// Only have repeat track data from here on , make sure we don't exceed 'Repeat Tracks: n' if still loading theme resources.
 	                repeatTrackCriteria = useLeftTunnelTrack ? data.tunnelTrackLeft.repeatTrack : data.tunnelTrackRight.repeatTrack;
                }, data.maxResourcesUnloadPerFrame);
			// Until the operation's callback swaps in the repeat criteria, filler comes from the
			// lead-in track.
			repeatTrackCriteria = useLeftTunnelTrack ? data.tunnelTrackLeft.leadInTrack : data.tunnelTrackRight.leadInTrack; // Work with lead track to avoid missing input
			break;

		case State.AddTunnelTracks:
		{
			int lTrackIndex = 0;

			// Tops filler up to transitionLength; for example 100 wanted with 70 already added
			// queues 30 more, and nothing is queued once 100 or more is reached.
			var lOffsetNeeded = transitionLength - repeatTrackLengthAdded;
			if(lOffsetNeeded > 0.0f)
			{
				target.EnqueueTrack(ref lTrackIndex, new EndlessTrackNodeData {themeDescriptor = EndlessThemeDescriptor.CreateTransition()},
				useLeftTunnelTrack ? data.tunnelTrackLeft.repeatTrack : data.tunnelTrackRight.repeatTrack, lOffsetNeeded, -1);
			}

			target.EnqueueTrack(ref lTrackIndex, new EndlessTrackNodeData
				{
					themeDescriptor = loadTheme,
					renderTransitionEffectName = loadTheme.GetSubTheme(target.themePackage).effectsName
			},
				useLeftTunnelTrack ? data.tunnelTrackLeft.exitTrack : data.tunnelTrackRight.exitTrack);
		}
		break;
		}
	}

	/// <summary>
	/// Deferred switch: EndState runs for the old state before BeginState runs for the new one, so
	/// a state can request a change mid-update without re-entering itself.
	/// </summary>
	void ChangeState()
	{
		if(nextState != State.None)
		{
			EndState(state);
			// Copied before nextState is cleared so BeginState may itself call SetNextState.
			State lNext = nextState;
			state = nextState;
			nextState = State.None;
			BeginState(lNext);
		}
	}

	void EndState(State pState)
	{
		switch(pState)
		{
		case State.Load:
			loadOperation = null;
                if(finishLoadAction != null)
			{
				finishLoadAction();
			}
			break;
		}
	}

	public override void UpdateStateForeground()
	{
		base.UpdateStateForeground();

		switch(state)
		{
		case State.WaitForPrevThemeFinish:
		{
			TrackNode lCurNode = target.builder.current;
			// Measure only once the runner is on the transition node; until then the previous
			// theme is still playing.
			if(lCurNode.GetEndlessUserData().themeDescriptor.isTransition)
			{
				float lTravelDistance = lCurNode.GetApproximateTravelInTrack(SingletonMonoBehaviour<MiderelController>.Instance.GetMiderelCollisionFront());
				float lTravelLength = lCurNode.GetApproximateLengthFromTravelInTrack(lTravelDistance);

				// Wait until we are 20 units behind our transition track
				if(lTravelLength > kTrackVisibleDistanceBehind)
				{
					target.builder.CullBefore(lCurNode);
					SetNextState(State.Load);
				}
			}
		}
		break;

		case State.Load:
			// Load steps stall while the pause menu is on the stack.
			if(!UIScreen.IsScreenInStack(UISingletonScreen<PauseMenu>.Instance))
			{
				if(loadOperation != null) // paused during sub changelevels call fade yield, need to check not null (Can we just not call changelevels until after resume?)
				{
					// MoveNext returning false means the operation has no work left.
					if(!loadOperation.MoveNext())
					{
						loadOperation    = null;
						SetNextState(State.AddTunnelTracks);
					}
				}
			}

			// Pauses the editor after every Load-state frame, not only after pool build steps.
			if(debugBreakOnLoadFrames)
			{
				Debug.Break();
			}
			break;
		}

		ChangeState();
	}

	// Creates the fade and then plays it. Also yields to update the fade and then waits until fade has finished.
	System.Collections.IEnumerator BeginFade()
	{
		isPauseScreenBlocked = true;

		UISingletonScreen<HUDEndlessPage>.Instance.HideMenu();
		UISingletonScreen<ThemeNamePopup>.Instance.Setup(loadTheme);
		UISingletonScreen<ThemeNamePopup>.Instance.ShowMenu();

		bool lFadeComplete = false;
		SingletonMonoBehaviour<UI>.Instance.m_MainFade.FadeScreen(true, Color.black, delegate()
        {
				lFadeComplete = true;
			},
			0.0f, data.fadeDistance / SingletonMonoBehaviour<MiderelController>.Instance.CurrentVelocity);

		while(!lFadeComplete)
		{
			// Forced yield each frame so the fade keeps animating while the load is in progress.
			loadYieldTimer.ForceYield();
			yield return null; // allow fade to play
			loadYieldTimer.ResumedFromYield();
		}

		// reset back in the track so that we hide everything by repositioning the track
		TrackNode lCurrentNode = target.builder.current;
		// If still on transition track the whole run is culled; otherwise the runner jumps to the
		// first child node.
		if(lCurrentNode.GetEndlessUserData().themeDescriptor.isTransition)
		{
			// Discard entire transition track
			target.builder.CullBefore(target.builder.current);
		}
		else
		{
			// Remove to first node of new theme (new fresh themes always start with 0 length track always)
			TrackNode lNextNode = lCurrentNode.GetAnyChildNode();
			target.builder.SetCurrentNode(lNextNode);
		}

		// rewind to the beginning of our new lead in track;
		SingletonMonoBehaviour<MiderelController>.Instance.ResetCamera();
		// Places the runner kTrackVisibleDistanceBehind units into the current node, in the node's
		// local space.
		SingletonMonoBehaviour<MiderelController>.Instance.SetPositionAndOrientation(target.builder.current.transform.TransformPoint(new Vector3(0.0f, 0.0f, kTrackVisibleDistanceBehind)));

		// timeScale stays at 0 here; nothing in this class restores it.
		Time.timeScale = 0.0f; // pause the game while the fade executes (which starts the scene transition)

		// Once the screen is black, the load may take longer each frame before yielding.
		loadYieldTimer.maxProcessTime = data.fadedOutYieldTime;
	}

	// Overrides so we can add repeat tracks periodically.
	protected override bool EnqueueTracks()
	{
		switch(state)
		{
		case State.Load:
            // Filler is queued only when at most one layer is left ahead, so the runner never
            // reaches the end of the track during the load.
            if (target.builder.FindLayersAhead() <= 1)
            {
                int lTrackIndex = 0;

				repeatTrackLengthAdded += target.EnqueueTrack(ref lTrackIndex, new EndlessTrackNodeData { themeDescriptor = EndlessThemeDescriptor.CreateTransition() },
					repeatTrackCriteria);
            }
			break;
		case State.AddTunnelTracks:
			// Exit track was queued in BeginState, so this state leaves the stack and stops
			// yielding.
			stateStack.PopState();
			return false;
		}

		return true;
	}

	void Enqueue(EndlessTrackCriteriaData pTrackData)
	{
		int lTrackIndex = 0;

		target.EnqueueTrack(ref lTrackIndex, null, pTrackData);
	}

	public override void DrawMiniOverview()
	{
		GUILayout.Label("ThemeLoadState: " + state);
		if(loadOperation != null)
		{
			GUILayout.Label("Load Job:" + loadOperation.PeekTopJobDescription());
		}
		string lRepeatTrackName = "(none)";
		if(repeatTrackCriteria != null)
		{
			lRepeatTrackName = ResourceMan.ResMan.PrettyAssetName(repeatTrackCriteria.laneItemPathContains);
		}

		GUILayout.Label("Repeat Tracks: " + lRepeatTrackName);

		base.DrawMiniOverview();
	}

	static void DebugLog(string pMsg, UnityEngine.Object pContext = null)
	{
		MoonBug.Log(pMsg);
	}

	static void DebugLogError(string pMsg, UnityEngine.Object pContext = null)
	{
		MoonBug.LogError(pMsg);
	}
}

using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Replaces the whole track after a boss with an entry, an optional repeating tunnel and an exit
/// into the starting theme, then pops itself once Miderel has run through.
/// </summary>
public class BossExitState : EndlessStateBase
{
	public event System.Action OnBossTrackOffscreen;
	
	protected BossExitStateData data;
	
	private EndlessThemeDescriptor startTheme;
	private Vector3 startPos;
	private TrackNode startNode;

	public BossExitState()
		: base()
	{}

	public void Initialise(EndlessTrackController pTarget, EndlessStateStack pStateStack, BossExitStateData pData)
	{
		base.Initialise(pTarget, pStateStack);
		this.data = pData;
	}

	/// <summary>
	/// Start position and theme must be set before the push, because OnPush reads both.
	/// </summary>
	public void PushState(Vector3 pStartPos, EndlessThemeDescriptor pTheme)
	{
		startPos = pStartPos;
		startTheme = pTheme;
		
		stateStack.PushState(this);
	}

	/// <summary>
	/// Returns false so the base state adds no tracks of its own; OnPush queues the full sequence.
	/// </summary>
	protected override bool EnqueueTracks()
	{
		return false;
	}

	public override void OnPush()
	{
		base.OnPush();
		
		// Clear everything in the track queue
		target.CullAllActiveTracks();
		target.ClearQueue();
		
		EndlessTrackNodeData transition = new EndlessTrackNodeData()
		{
			themeDescriptor = EndlessThemeDescriptor.CreateTransition(),
			renderTransitionEffectName = target.themePackage.transition.effectsName
		};
		
		EndlessTrackNodeData themeEntry= new EndlessTrackNodeData()
		{
			themeDescriptor = startTheme,
			renderTransitionEffectName = startTheme.GetSubTheme(target.themePackage).effectsName
		};

		// Queue tunnel and exit tracks
		int dummyTrackIndex = 0;
		// The entry track is dequeued on its own so it exists in activeTracks[0] and can be moved
		// to startPos before the tunnel and exit are queued behind it.
		target.EnqueueTrack(ref dummyTrackIndex, transition, data.entryTrack);

		TryDequeueTracks();

		// Move the track to the hall position
		target.builder.activeTracks[0].transform.position = startPos;
		
		if (data.repeatTrackLength > 0)
		{
			// Skipped when repeatTrackLength is 0 or less, so the entry leads straight into the
			// exit.
			target.EnqueueTrack(ref dummyTrackIndex, transition, data.tunnelTrack, data.repeatTrackLength, -1);
		}
		
		target.EnqueueTrack(ref dummyTrackIndex, themeEntry, data.exitTrack);
		
		TryDequeueTracks();

		var theme = startTheme.GetSubTheme(target.themePackage);
		SingletonMonoBehaviour<CameraController>.Instance.trackCurveAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.yz, theme.maxCurvedWorldBendYZ);
		SingletonMonoBehaviour<CameraController>.Instance.trackCurveAnimator.EnqueueBend(TrackCurveAnimator.BendPlane.xz, theme.curvedWorldBendXZ);

		// Set references
		startNode = target.builder.current;
	}

	public override void UpdateStateForeground()
	{
		base.UpdateStateForeground();
		
		TrackNode current;
		float interp;
		target.builder.FindClosestNodeFast(SingletonMonoBehaviour<MiderelController>.Instance.GetMiderelCollisionFront().z, out current, out interp);
		
		// Pops once Miderel's front is past 90% of the start node.
		if (current == startNode && interp > 0.9f)
		{ 
			if (OnBossTrackOffscreen != null)
			{
				OnBossTrackOffscreen();
			}
			
			stateStack.PopState();
		}
	}

	[Obsolete]
	public void OnMiderelEnteredTunnel()
	{
	}
}

using UnityEngine;

/// <summary>
/// A state of the endless track on the controller's state stack. The state on top updates in the
/// foreground and is asked each frame to queue tracks; the others update in the background.
/// </summary>
public class EndlessStateBase : MonoBehaviour
{
	private const int kQueuedTracksWanted = 2;

	protected EndlessTrackController target;
	protected EndlessStateStack stateStack;

	public void Initialise(EndlessTrackController pTarget, EndlessStateStack pStateStack)
	{
		target = pTarget;
		stateStack = pStateStack;
	}

	public virtual void OnPush()
	{
	}

	public virtual void OnPop()
	{
	}

	public virtual void OnGainFocus()
	{
	}

	public virtual void OnLoseFocus()
	{
	}

	public virtual void UpdateStateForeground()
	{
		EnqueueTracks();
	}

	public virtual void UpdateStateBackground()
	{
	}

	/// <summary>
	/// Queues the state's tracks. True means the state is waiting (yielding) and queued nothing the
	/// track needs yet.
	/// </summary>
	protected virtual bool EnqueueTracks()
	{
		return true;
	}

	/// <summary>
	/// How many more pieces the queue wants.
	/// </summary>
	protected int GetTrackShortageAhead()
	{
		return Mathf.Max(0, kQueuedTracksWanted - target.trackQueueCount);
	}

	/// <summary>
	/// Places everything queued now instead of as the runner nears it.
	/// </summary>
	protected void TryDequeueTracks()
	{
		target.DequeueAllTracks();
	}

	public virtual void DrawMiniOverview()
	{
		GUILayout.Label(string.Format("{0}: queued {1}, ahead {2}", GetType().Name, target.trackQueueCount, target.builder.FindLayersAhead()));
	}
}

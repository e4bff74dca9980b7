using UnityEngine;
using System.Collections.Generic;
using FuzzBuzz;

/// <summary>
/// Stack of states where only the top is foreground; cachedTop mirrors the last element.
/// </summary>
[System.Serializable]
public class EndlessStateStack
{
	[SerializeField]
	[Header("- Debug Internal -")]
	List<EndlessStateBase> stateStack = new List<EndlessStateBase> ();
	
	EndlessStateBase cachedTop;
	public EndlessStateBase Peek ()
	{
		return cachedTop;
	}
	
	public void PushState ( EndlessStateBase nextState )
	{
		// A state may be on the stack only once; a duplicate is logged and ignored.
		if ( stateStack.Contains ( nextState ) )
		{
			Debug.LogError ( "State has already been pushed! State:" + nextState, nextState.gameObject );
			return;
		}
		
		EndlessStateBase lev = cachedTop;
		stateStack.Add ( nextState );
		cachedTop = nextState;
		
		// The go from 1 state to another state without indirection, might have some issues if the lastState is disabled.
		// Therefore we run the push/pop before the gain/loss focus
		if ( lev != null )
			lev.OnLoseFocus ();
		
		cachedTop.OnPush ();
		cachedTop.OnGainFocus ();
	}

	public void PopState ()
	{
		// Popping an empty stack leaves lev null, so the calls below would throw; only pop when
		// Contains or a count says there is a state.
		EndlessStateBase lev = cachedTop;
		
		
		if ( stateStack.Count > 0 )
		{
			stateStack.RemoveAt ( stateStack.Count - 1 );
			if ( stateStack.Count > 0 )
				cachedTop = stateStack[ stateStack.Count - 1 ];
			else
				cachedTop = null;
		}
		else
		{
			cachedTop = null;
		}
		

		// The go from 1 state to another state without indirection, might have some issues if the lastState is disabled.
		// Therefore we run the push/pop before the gain/loss focus
		lev.OnLoseFocus ();
		lev.OnPop ();
		
		if ( cachedTop != null )
			cachedTop.OnGainFocus ();
	}
	
	public void UpdateStates ()	
	{
		if ( stateStack.Count > 0 )
		{
			Peek ().UpdateStateForeground ();
			
			int index = stateStack.Count - 1;
			// Background updates run top down, from just under the top to the bottom.
			while ( ( -- index ) >= 0 )
			{
				stateStack[index].UpdateStateBackground ();
			}//while
		}//if
	}

	public void ClearStates ()
	{
		// Each pop gives focus to the next state, so every state below gets OnGainFocus briefly
		// while clearing.
		while ( stateStack.Count > 0 )
		{
			PopState ();
		}
	}
	
	/// <summary> The state is on the stack ( not popped ) </summary>
	public bool Contains ( EndlessStateBase pState )
	{
		return stateStack.Contains ( pState );
	}
}

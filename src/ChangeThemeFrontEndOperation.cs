/*
 * Drives a theme change that starts from the front end. It reads the previously saved theme, saves
 * the new one, finishes track setup and runs a ChangeThemeOperation from the old theme to the new.
 * It then prewarms the track pool objects, returns to the main menu and starts the
 * "FollowCutscene" camera. One YieldTimer is shared by the theme change and the prewarm. The
 * IEnumerator members forward to the Run iterator built in the constructor, so the caller performs
 * every step through MoveNext. Screen sleep stays disabled from the save until the menu is shown.
 */
using System.Collections;

public class ChangeThemeFrontEndOperation : IEnumerator
{
	IEnumerator m_Job;
	
	public ChangeThemeFrontEndOperation ( EndlessThemeDescriptor pLoadTheme )
	{
		m_LoadTheme = pLoadTheme;
		// Creating the iterator runs none of Run; the first MoveNext stops at the initial yield,
		// so loading begins on the second call.
		m_Job = Run();
	}
	
	public EndlessThemeDescriptor m_LoadTheme { get; private set; }
	
	public IEnumerator Run ()
	{
		yield return null;
		
		EndlessThemeDescriptor lOldTheme;
		// The old theme has to be read before SaveTheme overwrites it, because it becomes the
		// theme that ChangeThemeOperation unloads.
		EndlessState.TryGetSavedTheme ( GameController.Instance.GetActiveThemePackage().endlessThemePackage, out lOldTheme );
		EndlessState.SaveTheme ( m_LoadTheme );
		
		// We noticed there might be an issue caused by the "media sleeping" on Android OS
		//https://docs.unity3d.com/ScriptReference/Screen-sleepTimeout.html
		
		UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
		
		IEnumerator e = GameController.Instance.FinishTrackInitialiser (0.5f);
		while (e.MoveNext())
			yield return e.Current;
	    
		GameController.Instance.SetTrackInitialised();
		GameController.Instance.DestroyIntroModel();
		
		YieldTimer lYieldTimer = new YieldTimer(0.5f);
		ChangeThemeOperation lChangeThemeJob = new ChangeThemeOperation(   lOldTheme,
				                                                           m_LoadTheme,
				                                                           GameController.Instance.GetActiveThemePackage().endlessThemePackage,
				                                                           GameController.Instance.endlessTrackController,
				                                                           lYieldTimer);
		// The timer is forced to yield before each step is handed back and told afterwards that it
		// has resumed; the job object itself is yielded, not its Current.
		while (lChangeThemeJob.MoveNext())
		{
			lYieldTimer.ForceYield();
			yield return lChangeThemeJob;
			lYieldTimer.ResumedFromYield();
		}
	    
	    // Prewarm pool objects
	    e = GameController.Instance.endlessTrackController.builder.InitialisePoolObjects ( new UnityEngine.Vector3 ( 0, -1000, - 1000 ),
	                                                                                       false,
	                                                                                       lYieldTimer );
	    while (e.MoveNext())
		    yield return e.Current;
	    
		// This is reached only after the theme change and the pool prewarm have run to their end.
		GameController.Instance.MainMenu ( true );
		
		// re-enable the screen timeout so the device can sleep.
		UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
		
		CameraController.Instance.BeginUse ( "FollowCutscene" );
	}

	public object Current
	{
		get { return m_Job.Current; }
	}

	public bool MoveNext()
	{
		return m_Job.MoveNext();
	}

	public void Reset()
	{
		m_Job.Reset();
	}
}

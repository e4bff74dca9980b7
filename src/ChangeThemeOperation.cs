/*
 * Replaces one endless theme with another as a step-by-step iterator. LoadJob works in a fixed
 * order. It first undoes the old sub-theme's texture replacements, then unloads assets of themes
 * no longer needed. Next it loads the new themes' bundles, takes their assets and unloads those
 * bundles. It then loads the new layer matrices, applies texture replacements, unloads the old
 * layer matrices and updates pools. Most stages are bracketed by JobStackLogger push/pop, so
 * PeekTopJobDescription reports the stage in progress. When the YieldTimer is realtime, stages
 * pass limits of 1 and yield between steps. Otherwise some stages run to completion inside a
 * single step.
 */
using System.Collections;
using System.Collections.Generic;
using FuzzBuzz;
using UnityEngine;

public class ChangeThemeOperation : IEnumerator
{
	EndlessThemeDescriptor m_UnloadTheme;
	EndlessThemeDescriptor m_LoadTheme;
	EndlessThemePackage m_ThemePackage;
	
	EndlessTrackController m_Controller;
	
	YieldTimer m_YieldTimer;
	System.Action m_OnJudderFinished;
	/// <summary>
	/// Passed to UnloadThemeStateAssets only when the timer is realtime; otherwise -1 is passed,
	/// which is also the default here.
	/// </summary>
	int m_RealtimeMaxResourcesUnloadPerFrame;
	IEnumerator m_Job;
	
	JobStackLogger m_JobLogger;

	public ChangeThemeOperation ( EndlessThemeDescriptor pUnloadTheme, EndlessThemeDescriptor pLoadTheme, EndlessThemePackage pThemePackage, EndlessTrackController pController, YieldTimer pYieldTimer, System.Action pOnJudderFinished = null, int pRealtimeMaxResourcesUnloadPerFrame = -1 )
	{
		m_UnloadTheme = pUnloadTheme;
		m_LoadTheme = pLoadTheme;
		m_ThemePackage = pThemePackage;
		m_Controller = pController;
		m_YieldTimer = pYieldTimer;
		m_OnJudderFinished = pOnJudderFinished;
		m_RealtimeMaxResourcesUnloadPerFrame = pRealtimeMaxResourcesUnloadPerFrame;
		m_JobLogger = new JobStackLogger ();
		m_Job = LoadJob ();
	}

	/// <summary>
	/// Once the inner iterator finishes, m_Job is dropped and every later call returns false
	/// without advancing anything.
	/// </summary>
	public bool MoveNext ()
	{
		if ( m_Job != null && m_Job.MoveNext() == false )
			m_Job = null;
		
		return m_Job != null;
	}
	
	public object Current
	{
		get { return m_Job.Current; }
	}

	public void Reset()
	{
		m_Job.Reset();
	}

	/// <summary>
	/// Returns the innermost stage pushed and not yet popped, or null between stages, for example
	/// while layer matrices load, since that step is not pushed.
	/// </summary>
	public string PeekTopJobDescription ()
	{
		return m_JobLogger.PeekTopJob ();
	}

	IEnumerator LoadJob ()
	{
		yield return null;

		JobStackLogger.DebugLog ( string.Format ( "LoadJob Unload:{0} Load:{1} ", m_UnloadTheme.GetThemeContext ( m_ThemePackage ), m_LoadTheme.GetThemeContext ( m_ThemePackage ) ) );

		// Unload the preexisting theme textures, in case the Unload Bundles JobOperation replaced the shared asset ref with a replacement texture
		m_JobLogger.PushJobStarted ( "Unload previous theme's textures" );
		// Reloading the same theme and sub-theme skips this; a change in either index undoes the
		// old sub-theme's replacements.
		if ( m_UnloadTheme.themeIndex != m_LoadTheme.themeIndex || m_UnloadTheme.subThemeIndex != m_LoadTheme.subThemeIndex )
		{
			IEnumerator e = m_UnloadTheme.GetSubTheme ( m_ThemePackage ).UnloadTextureReplacements ( m_YieldTimer );
			while ( e.MoveNext() )
			{
				yield return e.Current;
				m_YieldTimer.ResumedFromYield();
			}
		}//if
		m_JobLogger.PopJobFinished ();
		List<string> lLoadThemes;
		List<string> lUnloadThemes;
		ThemeManager.GetThemesToLoadAndUnload ( m_UnloadTheme, m_LoadTheme, m_ThemePackage, out lLoadThemes, out lUnloadThemes );
		
		// Unload all of the unused themes	
		m_JobLogger.PushJobStarted ( "Unloading previous theme assets" );
		for ( int i = 0; i < lUnloadThemes.Count; ++i )
		{
			DebugLog ( "Unloading assets for " + lUnloadThemes[i] );
			ThemeManager.ThemeState lThemeState = ThemeManager.Instance.GetThemeState ( lUnloadThemes[i] );
			// In non-realtime mode the loop below never yields, so all unloading for every listed
			// theme happens inside one MoveNext.
			IEnumerator lUnloadJob = ThemeManager.Instance.UnloadThemeStateAssets ( lThemeState, m_YieldTimer.IsRealtime ? m_RealtimeMaxResourcesUnloadPerFrame : -1 );
			while ( lUnloadJob.MoveNext() )
			{
				if(m_YieldTimer.IsRealtime)
				{
					m_YieldTimer.ForceYield();
					yield return null;
				}
			}
		}
		m_JobLogger.PopJobFinished ();
		
		// Load the new theme
		m_JobLogger.PushJobStarted ( "Loading next theme bundles" );
	    {
	        // Realtime passes 1 and yields null after each inner step; non-realtime passes -1 but
	        // still yields once per inner step.
	        IEnumerator lJob = ThemeManager.Instance.LoadThemeBundles ( lLoadThemes.ToArray(), m_YieldTimer.IsRealtime ? 1 : -1 );
	        while ( lJob.MoveNext() )
	        {
		        m_YieldTimer.ForceYield();
		        yield return null;
		        m_YieldTimer.ResumedFromYield();
	        }
		}
		m_JobLogger.PopJobFinished ();
		
		m_JobLogger.PushJobStarted ( "LoadThemeAssets from bundle" );
		string[] lLoadThemesArray = lLoadThemes.ToArray ();
		DebugLog ( "Loading assets for themes " + string.Join(",", lLoadThemesArray)  );
		{
			// The second argument is 1 when realtime and 2 otherwise; the third is 1 when realtime
			// and -1 otherwise.
			IEnumerator e = ThemeManager.Instance.LoadThemeBundleAssets ( lLoadThemesArray, m_YieldTimer.IsRealtime ? 1 : 2, m_YieldTimer.IsRealtime? 1 : -1 );
			while ( e.MoveNext() )
			{
				m_YieldTimer.ForceYield();
				yield return e.Current;
				m_YieldTimer.ResumedFromYield();
			}
		}
		m_JobLogger.PopJobFinished ();
		
		// Unload our bundles as now we have already loaded our assets hence we don't need our bundle anymore
		m_JobLogger.PushJobStarted ( "Unloading previous theme bundles" );
	    {
	        IEnumerator lJob = ThemeManager.Instance.UnloadThemeBundles ( lLoadThemes.ToArray() ); 
		   
	        // As with asset unloading, the non-realtime path drains this job without yielding.
	        while ( lJob.MoveNext() )
	        {
	            if ( m_YieldTimer.IsRealtime )
	            {
		           m_YieldTimer.ForceYield();
		           yield return null;
		           m_YieldTimer.ResumedFromYield();
				}
	        }	
        }
		m_JobLogger.PopJobFinished ();

		// The callback fires once, after all bundle loading and unloading and before any layer
		// matrix or texture work.
		if ( m_OnJudderFinished != null )
			m_OnJudderFinished ();

		DebugLog ( "Load Layer Matrices for theme" );
		//Then for each themes load/unload the layer matrices and apply textures replacements
		{
			// New layer matrices are loaded before textures are replaced and before the old
			// theme's matrices are unloaded, so both sets exist briefly.
			IEnumerator e = m_Controller.LoadLayerMatricesForTheme ( m_LoadTheme, m_YieldTimer );
			while ( e.MoveNext() )
			{
				yield return e.Current;
				m_YieldTimer.ResumedFromYield();
			}
		}
		
		m_JobLogger.PushJobStarted ( "Replacing textures" );
		{
			IEnumerator e = m_LoadTheme.GetSubTheme ( m_ThemePackage ).ApplyTextureReplacements ( m_YieldTimer );
			while ( e.MoveNext() )
			{
				yield return e.Current;
				m_YieldTimer.ResumedFromYield();
			}
		}
		m_JobLogger.PopJobFinished ();
		
		m_JobLogger.PushJobStarted ( "UnLoad Layer Matrices for previous theme" );
		{
			IEnumerator e = m_Controller.UnloadLayerMatricesForTheme ( m_UnloadTheme, m_YieldTimer );
			while ( e.MoveNext() )
			{
				yield return e.Current;
				m_YieldTimer.ResumedFromYield();
			}
		}
		m_JobLogger.PopJobFinished ();
		
		m_JobLogger.PushJobStarted ( "Updating pools for theme" );
		// Only a change of themeIndex updates pools; a change of sub-theme alone leaves them as
		// they are.
		if ( m_UnloadTheme.themeIndex != m_LoadTheme.themeIndex )
		{
			IEnumerator updatePoolsJob = m_Controller.UpdatePoolsForTheme ( m_LoadTheme, false, m_YieldTimer );
			while ( updatePoolsJob.MoveNext() )
			{
				yield return updatePoolsJob.Current;
				m_YieldTimer.ResumedFromYield();
			}
		}
		m_JobLogger.PopJobFinished ();
	}
	
	
	public static void DebugLog ( string pMsg, Object pContext = null )
	{
		JobStackLogger.DebugLog ( pMsg, pContext );
	}
}

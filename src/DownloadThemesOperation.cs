/*
 * Shows the download screen and downloads extra theme data, forwarding progress to the screen. The
 * screen's skip button is wired to ThemeManager.SkipDownload for the length of the download. If
 * the error callback fires, a localised error message is shown, and the job waits until it is
 * dismissed. Afterwards the skip handler is removed, the menu is optionally hidden and the
 * completion callback runs. The IEnumerator members forward to Job.
 */
using System.Collections;
using System.Collections.Generic;
using FuzzBuzz;
using UnityEngine;

/// <summary> Thin coroutine wrapper, for a more standard FuzzBuzz.Job signature </summary>
public class DownloadThemesOperation : IEnumerator
{
	IEnumerator m_Job;

	System.Action m_OnComplete;//Called when the job(Job structure) enters finished state as a convenience for Coroutine structure
	private bool m_HideMenuOnComplete;
	
	public DownloadThemesOperation(bool lHideMenuOnComplete = true ,System.Action lOnComplete = null)
	{
		m_Job = Job ();
		m_OnComplete = lOnComplete;
		m_HideMenuOnComplete = lHideMenuOnComplete;
	}
	
	IEnumerator Job ()
	{
		yield return null;

		DownloadScreen downloadscreen = UISingletonScreen<DownloadScreen>.Instance;
		downloadscreen.ResetLoadingProgress ();
		downloadscreen.ShowMenu ();

		// Subscribed here and removed only after the download and any error message are done.
		downloadscreen.OnSkipPressed += ThemeManager.Instance.SkipDownload;

		bool lError = false;
		IEnumerator e = ThemeManager.Instance.DownloadThemes ( ( float progress ) =>
		                                                       {
			                                                       downloadscreen.SetLoadingProgress ( progress );
		                                                       },
		                                                       () =>
		                                                       {
																   // lError is captured by the lambda, so a failure
																   // reported during DownloadThemes is seen after the
																   // loop ends.
																   lError = true;
		                                                       } );

		while ( e.MoveNext() )
			yield return e.Current;

		if ( lError )
		{
			bool lMessageDismissed = false;
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage ( LocalisationManager.Instance.GetLocalisation ( LocalisationEnum.Error ),
				LocalisationManager.Instance.GetLocalisation ( LocalisationEnum.DownloadingExtraDataFailed ),
				() => lMessageDismissed = true );

			// One null is yielded per step until the dismiss callback sets the flag.
			while ( !lMessageDismissed )
				yield return null;
		}

		downloadscreen.OnSkipPressed -= ThemeManager.Instance.SkipDownload;

		if ( m_HideMenuOnComplete )
		{
			downloadscreen.HideMenu ();
		}
		
		// This is the last action of Job, so it runs on the same MoveNext that returns false.
		if ( m_OnComplete != null )
			m_OnComplete();
	}

	#region IEnumerator implementation

	public object Current
	{
		get { return m_Job.Current; }
	}

	public bool MoveNext()
	{
		return m_Job.MoveNext ();
	}

	public void Reset()
	{
		m_Job.Reset ();
	}

	#endregion
}

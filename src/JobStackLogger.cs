/*
 * Keeps a stack of named stages with start times, logging each start and the real time elapsed at
 * finish. Pops must pair with pushes; popping an empty stack throws.
 */
using System.Collections.Generic;
using FuzzBuzz;
using UnityEngine;

public class JobStackLogger
{
	class JobTime
	{
		public string name;
		/// <summary>
		/// Set when the entry is created at push, so a stage pushed at 10.0 s and popped at 12.5 s
		/// logs 2.5.
		/// </summary>
		public float startTime = Time.realtimeSinceStartup;

		public float timeSoFar
		{
			get { return Time.realtimeSinceStartup - startTime; }
		}
	}

	List<JobTime> jobTimeStack = new List<JobTime>();
	
	
	public void PushJobStarted ( string jobName )
	{
		DebugLog ( "Started Job: " + jobName );
		jobTimeStack.Add ( new JobTime () { name = jobName } );
	}
	
	public void PopJobFinished ()
	{
		var item = jobTimeStack[jobTimeStack.Count-1];
		DebugLog ( string.Format ( "Finished Job in: {0} Job: {1}", item.timeSoFar, item.name ) );
		jobTimeStack.RemoveAt ( jobTimeStack.Count-1 );
	}

	public string PeekTopJob ()
	{
		if ( jobTimeStack.Count > 0 )
			return jobTimeStack[jobTimeStack.Count-1].name;
		
		return null;
	}
	
	public static void DebugLog ( string pMsg, Object pContext = null )
	{
		FuzzBuzz.MoonBug.Log ( pMsg );
	}
}

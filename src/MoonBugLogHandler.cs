using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Sends a library's log output to MoonBug.
/// </summary>
public class MoonBugLogHandler : ILogHandler
{
	public void LogFormat(LogType pLogType, Object pContext, string pFormat, params object[] pArgs)
	{
		string lMessage = string.Format(pFormat, pArgs);
		switch (pLogType)
		{
			case LogType.Log:
				MoonBug.Log(lMessage);
				break;
			case LogType.Warning:
				MoonBug.LogWarning(lMessage);
				break;
			// Error, Assert and Exception all go to LogError.
			default:
				MoonBug.LogError(lMessage);
				break;
		}
	}

	public void LogException(Exception pException, Object pContext)
	{
		// ToString keeps the stack trace and inner exceptions.
		MoonBug.LogError(pException.ToString());
	}
}

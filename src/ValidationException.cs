using System;

/// <summary>
/// A setup fault found by RunValidation, with the object it was found on.
/// </summary>
public class ValidationException : Exception
{
	public UnityEngine.Object Context { get; private set; }

	public ValidationException(string pMessage, UnityEngine.Object pContext, Exception pInnerException = null)
		: base(pMessage, pInnerException)
	{
		Context = pContext;
	}
}

namespace ValidationUtility
{
	/// <summary>
	/// Data or a component that checks its own setup; RunValidation throws ValidationException.
	/// </summary>
	public interface IValidatable
	{
		void RunValidation();
	}
}

namespace BrivaRo.FFResourceAdapters
{
	/// <summary>
	/// A pending load; Asset is valid once IsDone returns true (null when the load failed).
	/// </summary>
	public interface IResourceAdapterRequest
	{
		bool IsDone();

		UnityEngine.Object Asset { get; }
	}
}

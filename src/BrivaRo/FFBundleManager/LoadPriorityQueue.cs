namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// Load queue ids; loads in one queue run one after another.
	/// </summary>
	public enum LoadPriorityQueue
	{
		GameMenus = 2,
	}
}

namespace EvneDor.Store.Core
{
	/// <summary>
	/// The most general name for a price on a store item; every cost is a StoreCostPackage.
	/// </summary>
	public abstract class StoreItemCost
	{
	}
}

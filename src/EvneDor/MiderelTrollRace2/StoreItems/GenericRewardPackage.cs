using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// A count of the item's own kind, e.g. score boosts. Beside coins or gems it is the bonus part
	/// already included in them.
	/// </summary>
	public class GenericRewardPackage : StoreRewardPackage
	{
		public int Count;

		public int decryptedCount { get { return Count; } set { Count = value; } }
	}
}

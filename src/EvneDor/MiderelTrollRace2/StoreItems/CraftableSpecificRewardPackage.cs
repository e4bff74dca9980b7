using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Grants a number of one named craftable.
	/// </summary>
	public class CraftableSpecificRewardPackage : StoreRewardPackage
	{
		public string Craftable;
		public int Count;

		public string decryptedCraftable { get { return Craftable; } set { Craftable = value; } }
		public int decryptedCount { get { return Count; } set { Count = value; } }
	}
}

using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Grants this many craftables chosen by the crafting manager.
	/// </summary>
	public class CraftableRewardPackage : StoreRewardPackage
	{
		public int Count;

		public int decryptedCount { get { return Count; } set { Count = value; } }
	}
}

using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Grants another store item, named by its item id and its store front's id.
	/// </summary>
	public class ItemReferenceReward : StoreRewardPackage
	{
		public int ItemRef;
		public int StoreRef;

		public int decryptedItemRef { get { return ItemRef; } set { ItemRef = value; } }
		public int decryptedStoreRef { get { return StoreRef; } set { StoreRef = value; } }
	}
}

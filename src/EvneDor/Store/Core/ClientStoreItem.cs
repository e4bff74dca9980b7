namespace EvneDor.Store.Core
{
	/// <summary>
	/// A store item as the server describes it to the client.
	/// </summary>
	public class ClientStoreItem
	{
		public int ItemId;
		public string Name;
		public bool ItemEnabled;
		public bool Consumable;
		public bool IsDiscounted;
		/// <summary>
		/// Fraction taken off the price: 0.25 is 25% off.
		/// </summary>
		public float DiscountValue;
		/// <summary>
		/// Comma-separated tags, e.g. "ShopTab_Coins".
		/// </summary>
		public string MetaTag;
		public StoreCostPackage[] Costs;
		/// <summary>
		/// A field, not a property, because callers resize it by ref.
		/// </summary>
		public StoreRewardPackage[] Rewards;
	}
}

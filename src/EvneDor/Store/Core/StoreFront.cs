namespace EvneDor.Store.Core
{
	/// <summary>
	/// A named group of store items, such as "Currency" or "Boosts".
	/// </summary>
	public class StoreFront
	{
		public int StoreFrontId;
		public string Name;
		public StoreItem[] Items;

		public void Encrypt()
		{
			for (int i = 0; i < Items.Length; i++)
			{
				Items[i].Encrypt();
			}
		}
	}
}

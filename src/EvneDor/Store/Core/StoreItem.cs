/*
 * Store item whose Encrypt passes on to each of its cost and reward packages.
 */
namespace EvneDor.Store.Core
{
	public class StoreItem : ClientStoreItem
	{
		public void Encrypt()
		{
			// Absent arrays are skipped.
			if (Costs != null)
			{
				for (int i = 0; i < Costs.Length; i++)
				{
					Costs[i].Encrypt();
				}
			}
			if (Rewards != null)
			{
				for (int i = 0; i < Rewards.Length; i++)
				{
					Rewards[i].Encrypt();
				}
			}
		}
	}
}

/*
 * Reward package that holds a count of start boosts.
 */
using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Grants start boosts.
	/// </summary>
	public class BoostStartRewardPackage : StoreRewardPackage
	{
		public int Count;

		/// <summary>
		/// Alias of Count; EvneDorTools serialises public fields only, never this property.
		/// </summary>
		public int decryptedCount { get { return Count; } set { Count = value; } }
	}
}

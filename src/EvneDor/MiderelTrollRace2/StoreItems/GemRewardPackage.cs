/*
 * Reward package that holds an amount of gems.
 */
using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Grants gems.
	/// </summary>
	public class GemRewardPackage : StoreRewardPackage
	{
		public int Gems;

		/// <summary>
		/// Alias of Gems; EvneDorTools serialises public fields only, never this property.
		/// </summary>
		public int decryptedGems { get { return Gems; } set { Gems = value; } }
	}
}

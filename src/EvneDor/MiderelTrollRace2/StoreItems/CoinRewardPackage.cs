/*
 * Reward package that holds an amount of coins.
 */
using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Grants coins.
	/// </summary>
	public class CoinRewardPackage : StoreRewardPackage
	{
		public int Coins;

		/// <summary>
		/// Alias of Coins; EvneDorTools serialises public fields only, never this property.
		/// </summary>
		public int decryptedCoins { get { return Coins; } set { Coins = value; } }
	}
}

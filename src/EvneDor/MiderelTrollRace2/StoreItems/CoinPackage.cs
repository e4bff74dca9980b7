using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// A price in coins.
	/// </summary>
	public class CoinPackage : CurrencyPackage
	{
		public int Coins;

		public int decryptedCoins { get { return Coins; } set { Coins = value; } }
	}
}

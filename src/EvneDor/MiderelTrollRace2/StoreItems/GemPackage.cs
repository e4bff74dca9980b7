using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// A price in gems.
	/// </summary>
	public class GemPackage : CurrencyPackage
	{
		public int Gems;

		public int decryptedGems { get { return Gems; } set { Gems = value; } }
	}
}

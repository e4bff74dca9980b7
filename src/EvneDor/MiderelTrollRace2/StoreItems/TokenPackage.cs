using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// A price in collected tokens: the item unlocks once the player holds this many.
	/// </summary>
	public class TokenPackage : CurrencyPackage
	{
		public int Tokens;

		public int decryptedTokens { get { return Tokens; } set { Tokens = value; } }
	}
}

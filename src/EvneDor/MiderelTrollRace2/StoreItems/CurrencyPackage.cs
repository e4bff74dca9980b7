using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// A price paid from one of the player's counted currencies.
	/// </summary>
	public abstract class CurrencyPackage : StoreCostPackage
	{
	}
}

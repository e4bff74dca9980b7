using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// The item is paid for by connecting to Facebook.
	/// </summary>
	public class FacebookPackage : StoreCostPackage
	{
	}
}

using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Grants the skateboard the item names.
	/// </summary>
	public class SkateboardRewardPackage : StoreRewardPackage
	{
	}
}

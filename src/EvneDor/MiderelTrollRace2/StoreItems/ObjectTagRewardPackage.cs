using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Tags an item: a character name, "Hidden", "Tutorial", "popular" or a performance level.
	/// </summary>
	public class ObjectTagRewardPackage : StoreRewardPackage
	{
		public string Tag;

		public string decryptedTag { get { return Tag; } set { Tag = value; } }
	}
}

using EvneDor.Store.Core;

namespace EvneDor.MiderelTrollRace2.StoreItems
{
	/// <summary>
	/// Raises the upgrade named by the item ("Upgrade_" plus the item name) to this level.
	/// </summary>
	public class GenericUpgrade : StoreRewardPackage
	{
		public int Level;

		public int decryptedLevel { get { return Level; } set { Level = value; } }
	}
}

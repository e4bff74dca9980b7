using MiniJSON;

namespace EvneDor.Store.Core
{
	/// <summary>
	/// One price of a store item. The concrete type travels as "$classname" in its JSON.
	/// </summary>
	public abstract class StoreCostPackage : StoreItemCost
	{
		/// <summary>
		/// Values are held plain, so there is nothing to obscure.
		/// </summary>
		public virtual void Encrypt()
		{
		}

		public string Serialise()
		{
			return Json.Serialize(EvneDorTools.ToJsonObject(this));
		}
	}
}

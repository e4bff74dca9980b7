namespace EvneDor.Store.Core
{
	/// <summary>
	/// One thing a store item grants. The concrete type travels as "$classname" in its JSON.
	/// </summary>
	public abstract class StoreRewardPackage
	{
		/// <summary>
		/// Values are held plain, so there is nothing to obscure.
		/// </summary>
		public virtual void Encrypt()
		{
		}
	}
}

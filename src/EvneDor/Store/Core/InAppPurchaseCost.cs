namespace EvneDor.Store.Core
{
	/// <summary>
	/// A real-money price: the product identifier on each app store.
	/// </summary>
	public class InAppPurchaseCost : StoreCostPackage
	{
		public string iOS;
		public string GooglePlay;
		public string Amazon;
		public bool IsNonConsumable;

		public string decryptediOS { get { return iOS; } set { iOS = value; } }
		public string decryptedGooglePlay { get { return GooglePlay; } set { GooglePlay = value; } }
		public string decryptedAmazon { get { return Amazon; } set { Amazon = value; } }

		/// <summary>
		/// The identifier products are registered under (the Google Play one on every platform).
		/// </summary>
		public string IdentifierName { get { return GooglePlay; } }
	}
}

// Stands in for Unity IAP's entry point: initialises the store stand-in with the registered products.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Test hook, for tests only: the next InitiatePurchase is paid (then this clears). Otherwise every purchase is declined.
        /// </summary>
        public static bool TestPaysNextPurchase;

        /// <summary>
        /// Answers on a later frame: OnInitialized with the registered products, or OnInitializeFailed when there are none.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> lProducts = new List<Product>();
            foreach (ProductDefinition lDefinition in builder.products)
            {
                // No price list here: the metadata carries no price.
                lProducts.Add(new Product(lDefinition, new ProductMetadata(string.Empty, string.Empty, 0m), true));
            }
            PurchasingManager lManager = new PurchasingManager(listener, new ProductCollection(lProducts));
            ServiceLoop.Later(() =>
            {
                if (lProducts.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(lManager, lManager);
                }
            });
        }
    }
}

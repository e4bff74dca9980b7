// Stands in for Unity IAP: collects the products the game registers before initialising.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly StandardPurchasingModule m_Module;

        public HashSet<ProductDefinition> products { get; private set; }

        private ConfigurationBuilder(StandardPurchasingModule pModule)
        {
            m_Module = pModule;
            products = new HashSet<ProductDefinition>();
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        /// <summary>
        /// A second product with the same id replaces the first; without an id for the module's store the id is used.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string lStoreId = storeIDs != null ? storeIDs.GetStoreSpecificId(m_Module.StoreName) : null;
            products.RemoveWhere(lDefinition => lDefinition.id == id);
            products.Add(new ProductDefinition(id, lStoreId ?? id, type));
            return this;
        }
    }
}

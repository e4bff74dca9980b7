// Stands in for Unity IAP: the store's products.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly Dictionary<string, Product> m_ById = new Dictionary<string, Product>();

        public ProductCollection(IEnumerable<Product> pProducts)
        {
            foreach (Product lProduct in pProducts)
            {
                m_ById[lProduct.definition.id] = lProduct;
            }
        }

        /// <summary>
        /// Null for an id that was not registered.
        /// </summary>
        public Product WithID(string id)
        {
            Product lProduct;
            return m_ById.TryGetValue(id, out lProduct) ? lProduct : null;
        }
    }
}

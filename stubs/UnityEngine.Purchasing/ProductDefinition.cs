// Stands in for Unity IAP: a registered product.
namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Reference equality here; Unity IAP compares ids.
    /// </summary>
    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }
}

// Stands in for Unity IAP: what the store tells about a product (no price list here, so no price).
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }

        public ProductMetadata(string localizedPriceString, string isoCurrencyCode, decimal localizedPrice)
        {
            this.localizedPriceString = localizedPriceString;
            this.isoCurrencyCode = isoCurrencyCode;
            this.localizedPrice = localizedPrice;
        }
    }
}

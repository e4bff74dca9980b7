/*
 * Builds typed sale data from a loosely typed config value by writing it back to JSON and letting
 * Unity's JsonUtility fill the class named by the type string; unknown type names give null.
 */
using UnityEngine;
using MiniJSON;

namespace Discounts
{
    public class DefaultSalesDataFactory : ISaleDataFactory
    {
        public SaleDataBase Create(string lType, object lData)
        {
            // JsonUtility converts object to the underlying serialisable type
            string jsonConversion = Json.Serialize(lData);

            switch(lType)
            {
                case "ReviveSaleData":
                    return JsonUtility.FromJson<ReviveSaleData>(jsonConversion);
                case "ItemSaleData":
                    return JsonUtility.FromJson<ItemSaleData>(jsonConversion);
                default:
                    return null;
            }
        }
    }
}

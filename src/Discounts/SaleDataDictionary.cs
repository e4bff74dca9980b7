/*
 * Parses the config's list of sale entries into a lookup from sale identifier to typed sale data,
 * using an injected factory to build each entry from its type name and data payload. Promotions
 * then resolve their A/B tests against this lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Discounts
{
    public class SaleDataDictionary
    {
        public Dictionary<string, SaleDataBase> Sales = new Dictionary<string, SaleDataBase>();

        public void Deserialize(List<object> lSalesJsonList, ISaleDataFactory lSaleDataFactory)
        {
            // A fresh dictionary means a second call drops entries from the first.
            Sales = new Dictionary<string, SaleDataBase>();

            for (int i = 0; i < lSalesJsonList.Count; i++)
            {
                Dictionary<string, object> saleData = lSalesJsonList[i] as Dictionary<string, object>;

                if (saleData != null)
                {
                    string saleIdentifier = saleData["SaleIdentifier"] as string;
                    string saleType       = saleData["Type"] as string;
                    object data           = saleData["Data"];

                    SaleDataBase newData = lSaleDataFactory.Create(saleType, data);
                    if (newData != null)
                    {
                        // SaleIdentifier, Type and Data keys are required; Add throws on a
                        // duplicate identifier, so identifiers must be unique in the list.
                        Sales.Add(saleIdentifier, newData);
                    }
                    else
                    {
                        Debug.LogError(string.Format("Unable to process data for SaleData:{0} type: {1}", saleIdentifier, saleType));
                    }
                }
            }
        }
    }
}

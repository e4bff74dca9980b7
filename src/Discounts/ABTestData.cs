/*
 * Holds one weighted group of a promotion's A/B test and links it, by identifier, to sale data
 * already parsed into a SaleDataDictionary. Deserialize needs that dictionary filled first; an
 * unknown identifier leaves Data null, and StoreFrontHasItems then reports false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Discounts
{
    [System.Serializable]
    public class ABTestData
    {
        public delegate SaleDataBase CreateSaleData(string lType, object lData);
        public string GroupName;
        public float Weight;

        public string SaleIdentifier;

        public SaleDataBase Data;

        public bool Deserialize(Dictionary<string, object> lDict, SaleDataDictionary lSaleDict)
        {
            GroupName = lDict["GroupName"] as string;
            // Unboxing needs the exact boxed type, so a Weight stored as anything but long throws
            // InvalidCastException; the long then widens to float.
            Weight = (long)lDict["Weight"]; // UbjsonReader entitles numbers as "long"
            SaleIdentifier = lDict["SaleIdentifier"] as string;

            if(lSaleDict.Sales.TryGetValue(SaleIdentifier, out Data))
            {
                return true;
            }

            Data = null;
            Debug.LogError(string.Format("Could not find sale of name:{0} in ABTestData:{1}", SaleIdentifier, GroupName));
            return false;

        }

        public bool StoreFrontHasItems(Dictionary<int, EvneDor.Store.Core.StoreItem> lStoreItemDictionary)
        {
            if (Data == null)
                return false;

            return Data.StoreFrontHasItems(lStoreItemDictionary);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace Discounts
{
    /// <summary>
    /// Data class to hold the server data relevant to a 'promotion'. A complex event that can include multiple AB Tests, targeting different stores at different times.
    /// </summary>
    [System.Serializable]
    public class PromotionData
    {
        public string Name;
        // Local times
        public long StartDateLocal;
        public long EndDateLocal;

        public long MidwayNotificationDateLocal;

        public string NotifTextStart;
        public string NotifTextMidway;
        public string NotifTextEnd;

        // Multiple sales can be set up in promotion, with varying weights.
        public ABTestData[] ABTests;

        /// <summary>
        /// De-serialize a dictionary of data to populate the details of a sale.
        /// </summary>
        /// <param name="lDict">Data dictionary of sale details</param>
        public void Deserialize(Dictionary<string, object> lDict, SaleDataDictionary lSaleDataDict)
        {
            Name = lDict["Name"] as string;
            // Every key is indexed directly, so a missing key throws KeyNotFoundException and
            // stops the whole promotion from loading.
            StartDateLocal = (long)lDict["StartDateLocal"];     // UbjsonReader entitles numbers as "long"
            EndDateLocal = (long)lDict["EndDateLocal"];
            MidwayNotificationDateLocal = (long)lDict["MidwayNotificationDateLocal"];
            NotifTextStart = lDict["NotifTextStart"] as string;
            NotifTextMidway = lDict["NotifTextMidway"] as string;
            NotifTextEnd = lDict["NotifTextEnd"] as string;

            List<object> abTestJsonList = lDict["ABTests"] as List<object>;
            List<ABTestData> tests = new List<ABTestData>();

            // If "ABTests" is missing or is not a list, abTestJsonList is null and this loop
            // throws.
            for (int i = 0; i < abTestJsonList.Count; i++)
            {
                ABTestData testData = new ABTestData();
                if (testData.Deserialize(abTestJsonList[i] as Dictionary<string, object>, lSaleDataDict))
                {
                    tests.Add(testData);
                }
                else
                {
                    Debug.LogWarning("Failed to deserialize test:" + i + " for Promo:" + Name);
                }
            }

            // Holds only the groups that found their sale, so indices here can differ from the
            // server list when any group failed.
            ABTests = tests.ToArray();

            if(ABTests.Length == 0)
            {
                Debug.LogError("No sales deserialized in promo: " + Name + " promo won't ever initialise.");
            }
        }

        /// <summary>
        /// False when there are no groups, and false if any one group is missing store items, so
        /// all groups must be backed by the store.
        /// </summary>
        public bool StoreFrontsHasItems(Dictionary<int, EvneDor.Store.Core.StoreItem> lStoreItemDictionary)
        {
            if (ABTests.Length == 0)
                return false;

            for(int i=0; i<ABTests.Length; i++)
            {
                ABTestData testData = ABTests[i];
                if(testData.StoreFrontHasItems(lStoreItemDictionary) == false)
                {
                    return false;
                }
            }

            // All lStoreFronts found
            return true;
        }
    }
}

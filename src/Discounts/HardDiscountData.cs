using System;
using System.Collections.Generic;
using EvneDor.Store.Core;

namespace Discounts
{
    /// <summary>
    /// Swaps an original item for a separate discounted item. Both ids must be present in the
    /// store.
    /// </summary>
    [Serializable]
    public class HardDiscountData : DiscountDataBase
    {
        //First Key. The Item Id of the Item that will be discounted
        public int OriginalItem;
        //Second Key. The Item Id of the Item that will appear instead
        public int DiscountedItem;

        public override bool StoreFrontHasItems(Dictionary<int, StoreItem> lStoreItemDictionary)
        {
            return lStoreItemDictionary.ContainsKey(OriginalItem) && lStoreItemDictionary.ContainsKey(DiscountedItem);
        }
    }
}

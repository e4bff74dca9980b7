/*
 * Serialized revive sale data: a list of original and discounted item id pairs, valid only when
 * the list is non-empty and both ids of every pair are keys in the store dictionary.
 */
using System;
using System.Collections.Generic;
using EvneDor.Store.Core;

namespace Discounts
{
    [Serializable]
    public class ReviveSaleData : SaleDataBase
    {
        public ReviveDiscountData[] ReviveDiscountItems;

        public override bool StoreFrontHasItems(Dictionary<int, StoreItem> lStoreItemDictionary)
        {
            //Invalid if there are no discounts
            if (ReviveDiscountItems == null || ReviveDiscountItems.Length == 0)
            {
                // Null and empty lists both fail here, before the loop, so the loop never reads a
                // null array.
                return false;
            }

            //Invalid if any of the discounts are not in the storefront
            for (int i = 0; i < ReviveDiscountItems.Length; i++ )
            {
                if(!ReviveDiscountItems[i].StoreFrontHasItems(lStoreItemDictionary))
                    return false;
            }

            return true;
        }
    }

    [Serializable]
    public class ReviveDiscountData : DiscountDataBase
    {
        public int OriginalItem;
        public int DiscountedItem;

        public override bool StoreFrontHasItems(Dictionary<int, StoreItem> lStoreItemDictionary)
        {
            // The same two-key test that ReviveDiscountView.TryCreate makes, so a pair that passes
            // here gives a non-null view there with the same dictionary.
            return lStoreItemDictionary.ContainsKey(OriginalItem) && lStoreItemDictionary.ContainsKey(DiscountedItem);
        }
    }
}

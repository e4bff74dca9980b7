/*
 * Serialized sale data holding soft and hard discount lists, with a check that every item id they
 * reference is a key in the store dictionary.
 */
using System;
using System.Collections.Generic;
using EvneDor.Store.Core;

namespace Discounts
{
    [Serializable]
    public class ItemSaleData : SaleDataBase
    {
        public HardDiscountData[] HardDiscountItems = new HardDiscountData[0];
        public SoftDiscountData[] SoftDiscountItems = new SoftDiscountData[0];

        public override bool StoreFrontHasItems(Dictionary<int, StoreItem> lStoreItemDictionary)
        {
            for (int i = 0; i < HardDiscountItems.Length; i++)
            {
                if (!HardDiscountItems[i].StoreFrontHasItems(lStoreItemDictionary))
                    return false;
            }

            for (int i = 0; i < SoftDiscountItems.Length; i++)
            {
                if (!SoftDiscountItems[i].StoreFrontHasItems(lStoreItemDictionary))
                    return false;
            }

            // Checked after the loops, so a sale with no entries fails even though every per-item
            // check passed; two empty arrays give 0 + 0 and return false.
            if (HardDiscountItems.Length + SoftDiscountItems.Length == 0)
            {
                return false;
            }

            //All discount items were valid
            return true;
        }
    }
}

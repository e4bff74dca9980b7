using System;
using System.Collections.Generic;
using UnityEngine;
using EvneDor.Store.Core;

namespace Discounts
{
    /// <summary>
    /// Discounts one item in place by a fractional amount.
    /// </summary>
    [Serializable]
    public class SoftDiscountData : DiscountDataBase
    {
        //First Key. The Item Id of the Item that will be discounted
        public int TargetItem;

        //Value By How Much the target item will be discounted
        public float DiscountValue;

        /// <summary>
        /// The sale is valid only if the target item is in the store.
        /// </summary>
        public override bool StoreFrontHasItems(Dictionary<int, StoreItem> lStoreItemDictionary)
        {
            return lStoreItemDictionary.ContainsKey(TargetItem);
        }
    }

}

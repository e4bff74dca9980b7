/*
 * Abstract bases for serialisable sale and discount data; each concrete type reports whether every
 * store item it refers to exists in the given item dictionary.
 */
using EvneDor.Store.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Discounts
{
    [System.Serializable]
    public abstract class SaleDataBase
    {
        public string SaleIdentifier;

        public abstract bool StoreFrontHasItems(Dictionary<int, StoreItem> lStoreItemDictionary);
    }

    [System.Serializable]
    public abstract class DiscountDataBase
    {
        public abstract bool StoreFrontHasItems(Dictionary<int, StoreItem> lStoreItemDictionary);
    }
}

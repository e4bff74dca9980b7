/*
 * Turns parsed sale data into a sale object for a promotion, picking the sale class from the
 * data's runtime type and passing each one the store item dictionary given at construction.
 */
using EvneDor.Store;
using EvneDor.Store.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Discounts
{
    public class DefaultSaleFactory : ISaleFactory
    {
        private Dictionary<int, StoreItem> m_StoreItemDictionary;

        public DefaultSaleFactory(Dictionary<int, StoreItem> lStoreItems)
        {
            m_StoreItemDictionary = lStoreItems;
        }


        public SaleBase Create(PromotionView lParentPromotion, SaleDataBase lSaleData)
        {
            if(lSaleData is ItemSaleData)
            {
                return new ItemSale(lParentPromotion, (ItemSaleData)lSaleData, m_StoreItemDictionary);
            }
            else if (lSaleData is ReviveSaleData)
            {
                return new ReviveSale(lParentPromotion, (ReviveSaleData)lSaleData, m_StoreItemDictionary);
            }

            // Any other data type gives null, so callers must check the result.
            return null;
        }
    }
}

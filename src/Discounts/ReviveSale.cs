using System.Collections.Generic;
using EvneDor.Store.Core;
using UnityEngine;

namespace Discounts
{
    /// <summary>
    /// Its views do not change prices. Callers query the discounted revive items while the sale is
    /// live.
    /// </summary>
    public class ReviveSale : SaleBase
    {
        //Constructor
        public ReviveSale(PromotionView lParentPromotion, ReviveSaleData lSaleData, Dictionary<int, StoreItem> lStoreItemDictionary) : base(lParentPromotion)
        {
            //Create Discount views for any items that will be discounted (or replaced)
            ReviveDiscountViews = new Dictionary<int, ReviveDiscountView>();
            if (lSaleData.ReviveDiscountItems != null)
            {
                //Create a discount view for each discounted item - basically pre-processing the discounted items in context of the store item dictionary for quick querying later           
                for (int i = 0; i < lSaleData.ReviveDiscountItems.Length; i++)
                {
                    ReviveDiscountData DiscountData = lSaleData.ReviveDiscountItems[i];
                    ReviveDiscountView View = ReviveDiscountView.TryCreate(lStoreItemDictionary, DiscountData);
                    if (View != null)
                    {
                        // Both maps are keyed by original item id, so a duplicate original id
                        // throws.
                        ReviveDiscountViews.Add(lSaleData.ReviveDiscountItems[i].OriginalItem, View);
                        AddDiscount(lSaleData.ReviveDiscountItems[i].OriginalItem, View);
                    }
                    else
                    {
                        MoonBug.LogError(string.Format("[DiscountMgr] Store doesn't contain items referenced by discounts so sale can't be created. Expected this to have been tested for earlier.. Original item:{0} Discounted item:{1}", DiscountData.OriginalItem, DiscountData.DiscountedItem), Application.isEditor);
                        // The first missing item stops the remaining entries from being processed.
                        break;
                    }
                }
            }
        }

        //Accessors
        //A dictionary of all the discounts in this sale with Original ItemIds as their keys
        public Dictionary<int, ReviveDiscountView> ReviveDiscountViews { get; private set; }

        //The Purpose of the Revive Sale is to let us change the cost/amounts of a store item (based on the standard StoreItemDictionary data), we can always check if the client has one of these sales and respond accordingly
        public List<StoreItem> GetReviveGemItems()
        {
            // Returns each view's DiscountItem in dictionary order.
            List<StoreItem> GemPackages = new List<StoreItem>();
            // ReviveDiscountViews is null after RemoveDiscounts, so this may only be called while
            // the sale is applied.
            foreach (var Pair in ReviveDiscountViews)
            {
                GemPackages.Add(Pair.Value.DiscountItem);
            }

            return GemPackages;
        }
        
        protected override void DestroyDiscountViews()
        {
            base.DestroyDiscountViews();
            // Clears the typed map alongside the base dictionary.
            ReviveDiscountViews = null;
        }

        public override void OnStoreItemPurchased(DiscountView lDiscountView)
        {
            
        }
    }
}

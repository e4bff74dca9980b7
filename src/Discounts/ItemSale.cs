/*
 * Builds an item sale from its data by turning each soft and each hard discount entry into a view
 * over the store dictionary, and registers every view with the base class so SaleBase can apply
 * and remove them together. Soft views are keyed by TargetItem and hard views by OriginalItem,
 * both in the typed dictionaries and in AllDiscountViews, so an item id may appear in only one
 * entry across both lists. PromotionView forwards purchases here, and RemoveDiscounts drops all
 * the view dictionaries through DestroyDiscountViews.
 */
using System.Collections.Generic;
using EvneDor.Store.Core;
using UnityEngine;

namespace Discounts
{
    //Represents a singular sale that is currently active.
    public class ItemSale : SaleBase
    {
        //Constructor
        public ItemSale(PromotionView lParentPromotion, ItemSaleData lSaleData, Dictionary<int, StoreItem> lStoreItemDictionary) : base(lParentPromotion)
        {
            SoftDiscountViews = new Dictionary<int, SoftDiscountView>();

            for (int i = 0; i < lSaleData.SoftDiscountItems.Length; i++)
            {
                SoftDiscountData DiscountData = lSaleData.SoftDiscountItems[i];
                SoftDiscountView View = SoftDiscountView.TryCreateView(lStoreItemDictionary, DiscountData);
                // A null view means the store dictionary has no key for this entry's TargetItem.
                if (View != null)
                {
                    // Dictionary.Add throws on a repeated key, so two soft entries with the same
                    // TargetItem stop construction with an exception.
                    SoftDiscountViews.Add(lSaleData.SoftDiscountItems[i].TargetItem, View);
                    AddDiscount(lSaleData.SoftDiscountItems[i].TargetItem, View);
                }
                else
                {
                    MoonBug.LogError(string.Format("[DiscountMgr] Store doesn't contain items referenced by discounts so sale can't be created. Expected this to have been tested for earlier..Discounted item:{0}", DiscountData.TargetItem), Application.isEditor);
                    // Stops at the first missing item, so entries after it get no view and the
                    // sale keeps only the discounts already added.
                    break;
                }

            }
            
            //Create Discount views for any items that will be discounted (or replaced)
            HardDiscountViews = new Dictionary<int, HardDiscountView>();
            if (lSaleData.HardDiscountItems != null)
            {
                //Create a discount view for each discounted item - basically pre-processing the discounted items in context of the store item dictionary for quick querying later           
                for (int i = 0; i < lSaleData.HardDiscountItems.Length; i++)
                {
                    HardDiscountData DiscountData = lSaleData.HardDiscountItems[i];
                    HardDiscountView View = HardDiscountView.TryCreate(lStoreItemDictionary, DiscountData);
                    if (View != null)
                    {
                        HardDiscountViews.Add(lSaleData.HardDiscountItems[i].OriginalItem, View);
                        // Hard views go straight into AllDiscountViews, as AddDiscount does; an
                        // OriginalItem that is also a soft TargetItem makes this Add throw.
                        AllDiscountViews.Add(lSaleData.HardDiscountItems[i].OriginalItem, View);
                    }
                    else
                    {
                        MoonBug.LogError(string.Format("[DiscountMgr] Store doesn't contain items referenced by discounts so sale can't be created. Expected this to have been tested for earlier.. Original item:{0} Discounted item:{1}", DiscountData.OriginalItem, DiscountData.DiscountedItem), Application.isEditor);
                        break;
                    }
                }
            }
        }

        public Dictionary<int, SoftDiscountView> SoftDiscountViews { get; private set; }

        //A dictionary of all the discounts in this sale with Original ItemIds as their keys
        public Dictionary<int, HardDiscountView> HardDiscountViews { get; private set; }

        protected override void DestroyDiscountViews()
        {
            base.DestroyDiscountViews();
            HardDiscountViews = null;
            // Once this runs, AllDiscountViews is null as well; PromotionView.ApplyDiscounts asks
            // its factory for a sale each time it applies one.
            SoftDiscountViews = null;
        }

        /// <summary>
        /// Does nothing; PromotionView.OnStoreItemPurchased calls this first and then logs the
        /// purchase metrics itself.
        /// </summary>
        public override void OnStoreItemPurchased(DiscountView lDiscountView)
        {
            
        }
    }
}

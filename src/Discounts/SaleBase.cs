/*
 * Base for one sale: it holds every discount view keyed by original item id and applies or removes
 * them all as a group, with the Activated flag making apply and remove alternate. Subclasses fill
 * AllDiscountViews in their constructors, and RemoveDiscounts ends by destroying the views, so a
 * sale object goes through one apply and one remove.
 */
using System.Collections.Generic;

namespace Discounts
{
    //A single sale in a discount schedule.
    public abstract class SaleBase
    {
        public Dictionary<int, DiscountView> AllDiscountViews = new Dictionary<int, DiscountView>();

        //Constructor
        public SaleBase(PromotionView lParentPromotion)
        {
            ParentPromotion = lParentPromotion;
        }

        public abstract void OnStoreItemPurchased(DiscountView lDiscountView);

        //Accessors
        public PromotionView ParentPromotion { get; private set; }
        public bool Activated { get; private set; }

        protected void AddDiscount(int lOriginalStoreItemId, DiscountView lDiscountView)
        {
            // Throws on a repeated item id, so each original item can carry only one discount
            // within a sale.
            AllDiscountViews.Add(lOriginalStoreItemId, lDiscountView);
        }

        public virtual void ApplyDiscounts()
        {
            if (Activated)
            {
                MoonBug.LogError("Sale already activated", UnityEngine.Application.isEditor);
                return;
            }
            foreach (KeyValuePair<int, DiscountView> pair in AllDiscountViews)
            {
                pair.Value.ApplyDiscount();
            }
            // Set after every view has run, so a second call logs and returns without discounting
            // the items twice.
            Activated = true;
        }

        public virtual void RemoveDiscounts()
        {
            if (!Activated)
            {
                MoonBug.LogError("Sale already deactivated", UnityEngine.Application.isEditor);
                return;
            }
            foreach (KeyValuePair<int, DiscountView> pair in AllDiscountViews)
            {
                pair.Value.RemoveDiscount();
            }
            // Runs only after every view has reverted its item, since RemoveDiscount still needs
            // the views in place.
            DestroyDiscountViews();
            Activated = false;
        }

        //Destroys the discount views themselves.  This is virtual as subclasses might name their views
        //dictionaries differently
        protected virtual void DestroyDiscountViews()
        {
            AllDiscountViews = null;
        }
    }
}

/*
 * Implements a discount that swaps one store item for a separate, pre-discounted store item by
 * toggling their hidden flags. TryCreate looks up both items by id, caches a copy of the original
 * costs and forces the discount item's discounted flag on. ApplyDiscount hides the original and
 * shows the discount item, and RemoveDiscount reverses that; both only log, without stopping, when
 * the items are not in the expected state.
 */
using System.Collections.Generic;
using UnityEngine;
using EvneDor.Store;
using EvneDor.Store.Core;

namespace Discounts
{
    public class HardDiscountView : DiscountView
    {
        public override StoreItem OriginalItem { get; protected set; }
        public override StoreItem DiscountItem { get; protected set; }

        private HardDiscountData m_Data = null;

        /// <summary>
        /// Private, so instances come only from TryCreate, which checks both items first.
        /// </summary>
        private HardDiscountView()
        {

        }

        public static HardDiscountView TryCreate(Dictionary<int, StoreItem> lStoreItems, HardDiscountData lData)
        {
            // Either id missing from the store gives null instead of a half-built view.
            if (!lStoreItems.ContainsKey(lData.OriginalItem) ||
                !lStoreItems.ContainsKey(lData.DiscountedItem))
            {
                return null;
            }

            HardDiscountView view = new HardDiscountView();

            view.m_Data = lData;
            view.OriginalItem = lStoreItems[lData.OriginalItem];
            view.OriginalCosts = view.CopyCosts(view.OriginalItem.Costs);

            view.DiscountItem = lStoreItems[lData.DiscountedItem];

            if (view.OriginalItem.IsDiscounted)
            {
                MoonBug.LogError(string.Format("Did not expect original item to be flagged as discounted: {0} {1}", view.OriginalItem.ItemId, view.OriginalItem.Name));
            }

            if (!view.DiscountItem.IsDiscounted)
            {
                MoonBug.LogError(string.Format("Expected Hard discount item in the server store data to have IsDiscounted set to true! Overriding with true value. DiscountItem: {0} {1}", view.DiscountItem.ItemId, view.DiscountItem.Name));
                // The flag matters because DiscountManager matches purchases back to active
                // promotions only for items with IsDiscounted set.
                view.DiscountItem.IsDiscounted = true;
            }

            return view;
        }

        public override void ApplyDiscount()
        {
            // Ensure original item is hidden, discounted item is not
            if (OriginalItem.IsHidden())
            {
                MoonBug.LogError("Did not expect hard discount to already be applied, original item shouldn't be hidden! OriginalItem: " + OriginalItem.Name);
            }

            if (!DiscountItem.IsHidden())
            {
                MoonBug.LogError("Did not expect hard discount to already be applied. Discounted item should be hidden! DiscountedItem: " + DiscountItem.Name);
            }

            // Applying twice leaves the same end state; only the error logs fire.
            OriginalItem.SetHidden(true);
            DiscountItem.SetHidden(false);
        }

        public override void RemoveDiscount()
        {
            if (!OriginalItem.IsHidden())
            {
                MoonBug.LogError("Did not expect hard discount to already be removed OriginalItem:" + OriginalItem.Name);
            }

            if (DiscountItem.IsHidden())
            {
                MoonBug.LogError("Did not expect hard discount to already be removed DiscountedItem:" + DiscountItem.Name);
            }

            // Revert the hidden states
            OriginalItem.SetHidden(false);
            DiscountItem.SetHidden(true);
        }
    }
}

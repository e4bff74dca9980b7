/*
 * Links an original store item to a replacement item for revive sales without changing either
 * item's costs: ApplyDiscount and RemoveDiscount do nothing, and ReviveSale reads DiscountItem
 * directly to list its gem items.
 */
using System.Collections.Generic;
using Discounts;
using EvneDor.Store.Core;

/// <summary>
/// The revive discount view doesn't apply strictly to anything so most of the functionality for discounts are not needed. 
/// </summary>
public class ReviveDiscountView : DiscountView
{
    private ReviveDiscountData m_Data;

    public override StoreItem OriginalItem { get; protected set; }

    public override StoreItem DiscountItem { get; protected set; }

    private ReviveDiscountView()
    {            
    }

    public static ReviveDiscountView TryCreate(Dictionary<int, StoreItem> lStoreItems, ReviveDiscountData lData)
    {
        if (!lStoreItems.ContainsKey(lData.OriginalItem) || !lStoreItems.ContainsKey(lData.DiscountedItem))
        {
            return null;
        }
        ReviveDiscountView View = new ReviveDiscountView();
        View.m_Data = lData;

        View.OriginalItem = lStoreItems[lData.OriginalItem];
        // Costs are recorded only for the original item, not for the replacement.
        View.OriginalCosts = View.CopyCosts(View.OriginalItem.Costs);

        View.DiscountItem = lStoreItems[lData.DiscountedItem];

        if (View.OriginalItem.IsDiscounted)
        {
            MoonBug.LogError(string.Format("Did not expect original item to be flagged as discounted: {0} {1}", View.OriginalItem.ItemId, View.OriginalItem.Name), false);
        }
        if (!View.DiscountItem.IsDiscounted)
        {
            MoonBug.LogError(string.Format("Expected Hard discount item in the server store data to have IsDiscounted set to true! Overriding with true value. DiscountItem: {0} {1}", View.DiscountItem.ItemId, View.DiscountItem.Name), false);
            // The replacement is flagged here, when the view is built, not in ApplyDiscount, and
            // RemoveDiscount does not clear the flag.
            View.DiscountItem.IsDiscounted = true;
        }

        return View;
    }

    public override void ApplyDiscount()
    {
    }

    public override void RemoveDiscount()
    {
    }

}

/*
 * Discounts a store item in place by scaling its coin and gem costs by a fraction, and keeps the
 * base costs so the item can be put back. TryCreateView builds a view only when the target id is
 * in the store dictionary. ApplyDiscount and RemoveDiscount then alternate, guarded by the item's
 * IsDiscounted flag, and each pairs Costs[i] with OriginalCosts[i] by index.
 */
using EvneDor.MiderelTrollRace2.StoreItems;
using EvneDor.Store.Core;
using UnityEngine;
using System.Collections.Generic;

namespace Discounts
{
    public class SoftDiscountView : DiscountView
    {
        private SoftDiscountData m_Data;

        public override StoreItem OriginalItem { get; protected set; }

        //Discount item and Original item are the same!
        public override StoreItem DiscountItem
        {
            get { return OriginalItem; }
            // The setter writes OriginalItem, so assigning DiscountItem in TryCreateView sets both
            // properties at once.
            protected set { OriginalItem = value; }
        }

        private SoftDiscountView()
        {            
        }

        public static SoftDiscountView TryCreateView(Dictionary<int, StoreItem> lStoreItems, SoftDiscountData lData)
        {
            if (!lStoreItems.ContainsKey(lData.TargetItem))
            {
                return null;
            }
            SoftDiscountView View = new SoftDiscountView();
            View.m_Data = lData;
            View.DiscountItem = lStoreItems[lData.TargetItem];
            // Base costs are taken when the view is built, before any discount is applied; both
            // apply and remove work from them rather than from the item's current costs.
            View.OriginalCosts = View.CopyCosts(View.DiscountItem.Costs);
            return View;
        }

        public override void ApplyDiscount()
        {
            // An item that is already flagged keeps its current costs and flag, so overlapping
            // discounts can't scale one item twice.
            if (DiscountItem.IsDiscounted)
            {
                MoonBug.LogError("Did not expect TargetItem to already be discounted. Ignoring item " + DiscountItem.Name, false);
                return;
            }

            for (int i = 0; i < DiscountItem.Costs.Length; i++)
            {
                if (DiscountItem.Costs[i] is CoinPackage)
                {
                    CoinPackage DiscountCost = (CoinPackage)DiscountItem.Costs[i];
                    CoinPackage TrueCost = (CoinPackage)OriginalCosts[i];
                    // Truncates toward zero: DiscountValue 0.25 on 100 coins gives (int)(100 ×
                    // 0.75) = 75, and 0.3 on 99 gives 69. Costs that are neither coin nor gem
                    // packages are left as they are.
                    DiscountCost.decryptedCoins = (int)(TrueCost.decryptedCoins * (1f - m_Data.DiscountValue));
                }
                else if (DiscountItem.Costs[i] is GemPackage)
                {
                    GemPackage DiscountCost = (GemPackage)DiscountItem.Costs[i];
                    GemPackage TrueCost = (GemPackage)OriginalCosts[i];
                    DiscountCost.decryptedGems = (int)(TrueCost.decryptedGems * (1f - m_Data.DiscountValue));
                }
            }

            DiscountItem.IsDiscounted = true;
            DiscountItem.DiscountValue = m_Data.DiscountValue;
        }

        public override void RemoveDiscount()
        {
            if (!DiscountItem.IsDiscounted)
            {
                MoonBug.LogError("Did not expect discount to already be removed. Ignoring item:" + DiscountItem.Name, false);
                return;
            }

            for (int i = 0; i < DiscountItem.Costs.Length; i++)
            {
                if (DiscountItem.Costs[i] is CoinPackage)
                {
                    CoinPackage DiscountCost = (CoinPackage)DiscountItem.Costs[i];
                    CoinPackage TrueCost = (CoinPackage)OriginalCosts[i];
                    DiscountCost.decryptedCoins = TrueCost.decryptedCoins; //Restore the original cost
                }
                else if (DiscountItem.Costs[i] is GemPackage)
                {
                    GemPackage DiscountCost = (GemPackage)DiscountItem.Costs[i];
                    GemPackage TrueCost = (GemPackage)OriginalCosts[i];
                    DiscountCost.decryptedGems = TrueCost.decryptedGems; //restore the original cost
                }
            }

            DiscountItem.IsDiscounted = false;
            // Clearing the flag and DiscountValue lets a later ApplyDiscount pass its guard again.
            DiscountItem.DiscountValue = 0;
        }

    }
}

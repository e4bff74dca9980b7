using EvneDor;
using EvneDor.Store.Core;
using MiniJSON;
using System;

namespace Discounts
{
    public abstract class DiscountView
    {
        /// <summary>
        /// Unique copy of the original cost of the item(s) before the discount is applied
        /// </summary>
        public StoreCostPackage[] OriginalCosts { get; protected set; }
        /// <summary>
        /// Abstract so each discount kind decides how the original and discounted items are held.
        /// </summary>
        public abstract StoreItem OriginalItem { get; protected set; }
        public abstract StoreItem DiscountItem { get; protected set; }
        
        public abstract void ApplyDiscount();
        public abstract void RemoveDiscount();

        /// <summary>
        /// Because the StoreItem.Cost is modified in a discount, we create a copy via a serialisation round trip and save
        /// to look up the original costs.
        /// </summary>
        /// <param name="lOriginal">Costs to cache as OriginalCosts</param>
        /// <returns>OriginalCosts</returns>
        protected virtual StoreCostPackage[] CopyCosts(StoreCostPackage[] lOriginal)
        {
            StoreCostPackage[] packages = new StoreCostPackage[lOriginal.Length];

            for (int i = 0; i < packages.Length; i++)
            {
                try
                {
                    // A serialise and deserialise round trip gives a separate object, so later
                    // edits to the item's Cost leave this copy unchanged.
                    packages[i] = (StoreCostPackage)EvneDorTools.ConvertObject(Json.Deserialize(lOriginal[i].Serialise()));
                }
                catch(Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }

            return packages;
        }

        public override string ToString()
        {
            if(OriginalItem != null && DiscountItem != null)
            {
                return string.Format("{0} {{ Original:{1} Discount:{2}}}",
                 GetType().Name, OriginalItem.Name, DiscountItem.Name);
            }

            return base.ToString();
        }
    }
}

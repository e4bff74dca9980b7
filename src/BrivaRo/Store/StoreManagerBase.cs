/*
 * Keeps the loaded store fronts and turns in-app purchase results into rewards. Init subscribes
 * PurchaseComplete to the IAPManager provider and hands it the fronts. Purchase records each
 * request and its callback in m_PendingPurchases, then asks the provider to buy. When the provider
 * reports back, PurchaseComplete grants rewards through the subclass's ProcessItemRewards on
 * success, then _DequeuePurchase invokes and removes the matching request. The GetStoreFront and
 * GetStoreItem overloads are linear searches over the fronts that Init stored, returning the first
 * match or null.
 */
using System;
using System.Collections.Generic;
using EvneDor;
using EvneDor.Store.Core;
using UnityEngine;

namespace BrivaRo.Store
{
	public abstract class StoreManagerBase 
    {
        /// <summary>
        /// Assigned only by Init when a provider exists; every lookup except GetStoreFrontByItemId
        /// treats null as having no fronts.
        /// </summary>
        protected StoreFront[] m_StoreFronts;
        /// <summary>
        /// Requests still waiting for a provider result, in the order they were made; several
        /// entries for the same ItemId are allowed and are resolved oldest first.
        /// </summary>
        private List<PendingPurchase> m_PendingPurchases;

        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// Cycles through store fronts to check for duplicate ids.
        /// Logs out errors for duplicates.
        /// </summary>
        /// <param name="lStoreFronts"></param>
        protected void CheckForDuplicatesIds(StoreFront[] lStoreFronts, bool lCheckDuplicateNames)
        {
            // Item IDs must be unique across all fronts, so this map spans the whole loop; names
            // only need to be unique within one front, so lDuplicateNameCheck is recreated per
            // front. Example: item 5 in front A and item 5 in front B logs an error, while the
            // name "Gem" used in both fronts does not.
            Dictionary<int, StoreItem> lItemCheck = new Dictionary<int, StoreItem>();
            for (int i = 0; i < lStoreFronts.Length; i++)
            {
                Dictionary<string, StoreItem> lDuplicateNameCheck = new Dictionary<string, StoreItem>();
                for (int j = 0; j < lStoreFronts[i].Items.Length; j++)
                {
                    StoreItem lStoreItem = lStoreFronts[i].Items[j];
                    StoreItem lExisting;
                    // The first item seen with an ID stays in the map, so every later duplicate is
                    // reported against that first one; duplicates are only logged, never removed
                    // or thrown.
                    if (lItemCheck.TryGetValue(lStoreItem.ItemId, out lExisting))
                    {
                        Debug.LogError("Found duplicate itemID in store. First ItemId:" + lExisting.ItemId + " Name:" + lExisting.Name + " Duplicate:" + lStoreItem.Name);
                    }
                    else
                    {
                        lItemCheck.Add(lStoreItem.ItemId, lStoreItem);
                    }

                    if (lCheckDuplicateNames)
                    {
                        if (lDuplicateNameCheck.TryGetValue(lStoreItem.Name, out lExisting))
                        {
                            Debug.LogError("Found duplicate item name in storefront:" + lStoreFronts[i].Name + ". First ItemId:" + lExisting.ItemId + " Name:" + lExisting.Name + " Duplicate:" + lStoreItem.Name);
                        }
                        else
                        {
                            lDuplicateNameCheck.Add(lStoreItem.Name, lStoreItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the pending list, so requests made before a second Init never get their
        /// callbacks. If the provider is null, nothing else changes and IsInitialized keeps its
        /// earlier value.
        /// </summary>
        public virtual void Init(StoreFront[] lStoreFronts)
        {
            m_PendingPurchases = new List<PendingPurchase>();

            if (IAPManager.Provider != null)
            {
                // Removing before adding leaves one subscription when Init runs more than once;
                // without it each result would reach PurchaseComplete twice and rewards would be
                // granted twice.
                IAPManager.Provider.OnPurchaseComplete -= PurchaseComplete;
                IAPManager.Provider.OnPurchaseComplete += PurchaseComplete;
                m_StoreFronts = lStoreFronts;
                // IsInitialized becomes true right after Prepare, without waiting for the
                // provider's own store setup to finish.
                IAPManager.Provider.Prepare(lStoreFronts);

                IsInitialized = true;
            }
            else
            {
                Debug.LogError("Unable to Initialize StoreManager, IAPManager must be initialized first.");
            }
        }

        /// <summary>
        /// Rewards are granted only when Success is set, and before the caller's callback runs, so
        /// the callback sees the rewarded state; failed results still reach _DequeuePurchase, so
        /// their callbacks fire and the request is cleared.
        /// </summary>
        public void PurchaseComplete(IAPManager.IAPProvider.PurchaseResult lPurchase)
        {
            if (lPurchase.Success)
            {
                ProcessItemRewards(lPurchase.Item);
            }

            _DequeuePurchase(lPurchase);
        }

        /// <summary>
        /// Useful for binding to onClick of a button.
        /// Makes purchase of store item.
        /// Does not assume reward or consumption from IAP purchase.
        /// </summary>
        /// <param name="lItem"></param>
        public virtual void Purchase(StoreItem lItem, IAPManager.IAPProvider.PurchaseCompleteHandler lOnComplete = null)
        {
            if (lItem == null)
            {
                Debug.LogError("Unable to purchase item. Provided item was null.");
                return;
            }

            if (!IsInitialized)
            {
                Debug.LogError("Unable to purchase item. StoreManager not initialized.");
                return;
            }

            // Only items whose first cost is an InAppPurchaseCost go to the provider; an in-app
            // cost in a later slot is not used here.
            if (lItem.Costs != null && lItem.Costs.Length >= 1 && lItem.Costs[0] is InAppPurchaseCost)
            {
                // Queued before the provider call because a provider can report completion
                // synchronously (the Windows failure emulation in UnityIAPProvider does), and that
                // result must find its entry.
                EnqueuePurchase(lItem, lOnComplete);
                IAPManager.Provider.Purchase(lItem);
            }
            else
            {
            }
        }

        /// <summary>
        /// Recreates the list if Init has not run, so subclasses can queue requests before Init.
        /// </summary>
        protected void EnqueuePurchase(StoreItem lItem, IAPManager.IAPProvider.PurchaseCompleteHandler lOnComplete = null)
        {
            PendingPurchase lQueued = new PendingPurchase();
            lQueued.Item = lItem;
            lQueued.OnComplete = lOnComplete;

            if (m_PendingPurchases == null)
            {
                m_PendingPurchases = new List<PendingPurchase>();
            }

            m_PendingPurchases.Add(lQueued);
        }

        /// <summary>
        /// Matches by ItemId only, so with two pending requests for the same item the older one
        /// receives this result. The callback runs before RemoveAt; results with no matching entry,
        /// such as restored purchases, reach no callback.
        /// </summary>
        private void _DequeuePurchase(IAPManager.IAPProvider.PurchaseResult lPurchase)
        {
            if (m_PendingPurchases != null)
            {
                for (int i = 0; i < m_PendingPurchases.Count; i++)
                {
                    if (m_PendingPurchases[i].Item.ItemId == lPurchase.Item.ItemId)
                    {
                        if (m_PendingPurchases[i].OnComplete != null)
                        {
                            m_PendingPurchases[i].OnComplete(lPurchase);
                        }
                        m_PendingPurchases.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Searches for the store front with matching name
        /// </summary>
        /// <returns>The store front.</returns>
        /// <param name="lName">Name.</param>
        public StoreFront GetStoreFront(string lName)
        {
            if (m_StoreFronts != null)
            {
                for (int i = 0; i < m_StoreFronts.Length; i++)
                {
                    if (m_StoreFronts[i] == null)
                        continue;
                    // String.Equals is an ordinal, case-sensitive comparison; the first front with
                    // the name wins.
                    if (m_StoreFronts[i].Name.Equals(lName))
                    {
                        return m_StoreFronts[i];
                    }
                }
            }

            return null;
        }

        public StoreFront GetStoreFront(int lStoreId)
        {
            if (m_StoreFronts != null)
            {
                for (int i = 0; i < m_StoreFronts.Length; i++)
                {
                    if (m_StoreFronts[i] == null)
                        continue;
                    if (m_StoreFronts[i].StoreFrontId == lStoreId)
                    {
                        return m_StoreFronts[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads m_StoreFronts without a null check, so it requires Init to have stored the fronts;
        /// items inside a front are not null-checked either.
        /// </summary>
        public StoreFront GetStoreFrontByItemId(int lItemId)
        {
            for (int i = 0; i < m_StoreFronts.Length; i++)
            {
                StoreFront lStoreFront = m_StoreFronts[i];
                if (lStoreFront != null)
                {
                    for (int j = 0; j < lStoreFront.Items.Length; j++)
                    {
                        if (lStoreFront.Items[j].ItemId == lItemId)
                        {
                            return lStoreFront;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches fronts in array order, so if two fronts hold items with the same name, the item
        /// from the earlier front is returned.
        /// </summary>
        public StoreItem GetStoreItem(string lName)
        {
            if (m_StoreFronts != null)
            {
                for (int i = 0; i < m_StoreFronts.Length; i++)
                {
                    if (m_StoreFronts[i] == null)
                        continue;
                    StoreItem lItem = GetStoreItem(lName, m_StoreFronts[i]);
                    if (lItem != null)
                    {
                        return lItem;
                    }
                }
            }
            return null;
        }

        public StoreItem GetStoreItem(int lItemId)
        {
            if (m_StoreFronts != null)
            {
                for (int i = 0; i < m_StoreFronts.Length; i++)
                {
                    if (m_StoreFronts[i] == null)
                        continue;
                    StoreItem lItem = GetStoreItem(lItemId, m_StoreFronts[i]);
                    if (lItem != null)
                    {
                        return lItem;
                    }
                }
            }
            return null;
        }

        public StoreItem GetStoreItem(string lName, StoreFront lStoreFront)
        {
            if (lStoreFront != null)
            {
                for (int j = 0; j < lStoreFront.Items.Length; j++)
                {
                    if (lStoreFront.Items[j] == null)
                        continue;
                    if (lStoreFront.Items[j].Name.Equals(lName))
                    {
                        return lStoreFront.Items[j];
                    }
                }
            }
            return null;
        }

        public StoreItem GetStoreItem(int lItemId, StoreFront lStoreFront)
        {
            if (lStoreFront != null)
            {
                for (int j = 0; j < lStoreFront.Items.Length; j++)
                {
                    if (lStoreFront.Items[j] == null)
                        continue;
                    if (lStoreFront.Items[j].ItemId == lItemId)
                    {
                        return lStoreFront.Items[j];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the position within lStoreFront.Items, or -1 for a null front or no match.
        /// </summary>
        public int GetStoreItemIndex(int lItemId, StoreFront lStoreFront)
        {
            if (lStoreFront != null)
            {
                for (int j = 0; j < lStoreFront.Items.Length; j++)
                {
                    if (lStoreFront.Items[j].ItemId == lItemId)
                    {
                        return j;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Called from PurchaseComplete only for successful results; subclasses grant the item's
        /// contents here.
        /// </summary>
        public abstract void ProcessItemRewards(StoreItem lItem);
        	

        /// <summary>
        /// Pairs the requested item with the optional callback passed to Purchase.
        /// </summary>
        private class PendingPurchase
        {
            public StoreItem Item;
            public IAPManager.IAPProvider.PurchaseCompleteHandler OnComplete;
        }
	}
}

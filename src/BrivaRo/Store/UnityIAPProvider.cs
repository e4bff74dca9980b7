/*
 * Connects the store fronts to Unity IAP. Prepare gathers every in-app cost into m_IAPMapping, one
 * ProductInfo per store identifier, and initializes UnityPurchasing once per process;
 * OnInitialized later supplies the controller that IsInitialized and Purchase depend on. Purchase
 * pushes the item onto m_PurchaseQueue and starts the store purchase, optionally after an emulated
 * delay or with an emulated failure on Windows. Store results arrive through ProcessPurchase or
 * OnPurchaseFailed, and successes may first go through a Google receipt check. Both paths pop the
 * matching queued item, build a PurchaseResult and pass it to _OnPurchaseComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvneDor;
using EvneDor.SimpleIAP;
using EvneDor.Store.Core;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Purchasing;

namespace BrivaRo.Store
{
    public class UnityIAPProvider : IAPManager.IAPProvider, IStoreListener
    {
        /// <summary>
        /// Test responses for Windows builds. Every member other than Success is converted to
        /// PurchaseFailureReason by name in _InternalPurchaseTrigger, so each must keep a name that
        /// enum also has.
        /// </summary>
        public enum DebugResponseMode
        {
            Success,
            ExistingPurchasePending,
            ProductUnavailable,
            PurchasingUnavailable,
            SignatureInvalid,
            UserCancelled,
            PaymentDeclined,
            Unknown
        };

        /// <summary>
        /// Seconds to wait before starting each purchase; zero or below starts it at once.
        /// </summary>
        [SerializeField]
        private float m_PurchaseDelay = 0f;

        /// <summary>
        /// Read on Windows editor and player only; any value other than Success makes every
        /// purchase there fail immediately with that reason.
        /// </summary>
        [SerializeField]
        private DebugResponseMode m_EditorResponseTest = DebugResponseMode.Success;

        private BasicFuzzNetter m_FuzzNetter;

        /// <summary>
        /// Public switches shared by all instances; only VerifyGoogleReceipts is read in this
        /// class, and while it is false every purchase is accepted without a server check.
        /// </summary>
        public static bool VerifyAppleReceipts = false;
        public static bool VerifyGoogleReceipts = false;
        /// <summary>
        /// Static so a second provider instance, or a second Prepare, does not call
        /// UnityPurchasing.Initialize again; it becomes true even when that call threw.
        /// </summary>
        public static bool UnityPurchasingInitialised = false;

        private IStoreController m_StoreController;
        private IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// Keyed by store product identifier; one ProductInfo can hold several StoreItems that
        /// share the same product.
        /// </summary>
        private Dictionary<string, ProductInfo> m_IAPMapping;
        /// <summary>
        /// Items whose store purchase is in progress; results are matched to them by product
        /// identifier, oldest first.
        /// </summary>
        private List<StoreItem> m_PurchaseQueue;

        /// <summary>
        /// Holds an initialization problem so later purchases can warn about it; OnInitialized does
        /// not clear it.
        /// </summary>
        private Exception m_InitialisationException;

        /// <summary>
        /// Drained each frame by Update.
        /// </summary>
        private Queue<Action> m_PendingActions;

        /// <summary>
        /// Every product is registered under this store name, with its own identifier as the store
        /// ID, so the catalogue targets Google Play on every platform.
        /// </summary>
        public static string PlatformStoreName
        {
            get
            {
                return GooglePlay.Name;
            }
        }

        public UnityIAPProvider()
        {
            m_IAPMapping = new Dictionary<string, ProductInfo>();
            m_PurchaseQueue = new List<StoreItem>();
            m_PendingActions = new Queue<Action>();
        }

        /// <summary>
        /// Rebuilds the identifier map on each call. Once UnityPurchasing has been initialized, a
        /// later call only changes m_IAPMapping and registers no new products with the store. A
        /// null argument leaves the map empty and skips initialization.
        /// </summary>
        public override void Prepare(StoreFront[] lStoreFronts)
        {
            m_IAPMapping.Clear();
            m_FuzzNetter = FuzzNetterManager.Instance.GetFuzzNetter(null);
            if (lStoreFronts == null)
            {
                return;
            }

            for (int j = 0; j < lStoreFronts.Length; j++)
            {
                for (int i = 0; i < lStoreFronts[j].Items.Length; i++)
                {
                    // Null items, or items without costs, are skipped with a warning rather than
                    // stopping the scan.
                    if (lStoreFronts[j].Items[i] == null || lStoreFronts[j].Items[i].Costs == null)
                    {
                        Debug.LogWarning("Possible invalid store data");
                        continue;
                    }
                    for (int d = 0; d < lStoreFronts[j].Items[i].Costs.Length; d++)
                    {
                        StoreItem lStoreItem = lStoreFronts[j].Items[i];
                        if (lStoreItem.Costs[d] is InAppPurchaseCost)
                        {
                            InAppPurchaseCost lInAppCost = lStoreItem.Costs[d] as InAppPurchaseCost;
                            if (lInAppCost == null)
                                continue;
                            // Several items may share an identifier, for example two fronts
                            // selling the same pack; they are grouped in one ProductInfo, whose
                            // FirstItem is what a purchase outside the queue reports.
                            string lIAPIdentifier = ProductInfo.GetIAPIdentifier(lInAppCost);
                            if (!string.IsNullOrEmpty(lIAPIdentifier))
                            {
                                ProductInfo lPreexessing;
                                if (m_IAPMapping.TryGetValue(lIAPIdentifier, out lPreexessing))
                                {
                                    lPreexessing.AddItem(lStoreItem);
                                }
                                else
                                {
                                    lPreexessing = new ProductInfo(lStoreItem);
                                    m_IAPMapping.Add(lIAPIdentifier, lPreexessing);
                                }
                            }
                            else
                            {
                                Debug.LogWarning(string.Format("Item {0} does not have an id for {1}, will not add product definition.", lStoreItem, PlatformStoreName));
                            }
                        }
                    }
                }
            }

            ConfigurationBuilder lBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (KeyValuePair<string, ProductInfo> lIAPMapping in m_IAPMapping)
            {
                ProductInfo lProductInfo = lIAPMapping.Value;

                // Consumable decides the product type given to the store; only non-consumables can
                // be resolved without a queued item in _ProcessPurchaseGeneric.
                lBuilder.AddProduct(lProductInfo.IAPIdentifier, lProductInfo.Consumable ? ProductType.Consumable : ProductType.NonConsumable, new IDs
                {
                    {lProductInfo.IAPIdentifier, PlatformStoreName}
                });
            }

            // With no products, UnityPurchasing is not initialized, IsInitialized stays false and
            // every Purchase logs an error.
            if (lBuilder.products.Count == 0)
            {
                Debug.LogWarning("No valid products to initialize UnityPurchasing with, will not initalize");
            }
            else if (!UnityPurchasingInitialised)
            {
                try
                {
                    // Initialize only starts the process; the outcome arrives later through
                    // OnInitialized or OnInitializeFailed. An ArgumentException is kept so
                    // Purchase can warn, and the static flag is still set, so no retry happens.
                    UnityPurchasing.Initialize(this, lBuilder);
                    m_InitialisationException = null;
                }
                catch (ArgumentException ex)
                {
                    m_InitialisationException = ex;
                    Debug.LogError(string.Format("UnityPurchasing failed to initialise due to argument exception. Is it being initialised twice or twice too quickly?\n Exception:{0}\nCallStack:{1}", ex.Message, ex.StackTrace));
                }

                UnityPurchasingInitialised = true;
                Debug.Log(string.Format("UnityPurchasing Initialised with {0} products", lBuilder.products.Count));
            }
            else
            {
                Debug.Log("Skipping second initialisation of UnityPurchasing");
            }
        }

        /// <summary>
        /// Both values are set together in OnInitialized, so this is false until the store reports
        /// success.
        /// </summary>
        public override bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        public override void Purchase(StoreItem lItem)
        {
            // Only warns; the purchase is still attempted.
            if (m_InitialisationException != null)
            {
                Debug.LogWarning(string.Format("An exception during initialisation means this purchase may fail. \nException:{0} \nStacktrace:{1}", m_InitialisationException.Message, m_InitialisationException.StackTrace));
            }

            try
            {
                if (IsInitialized())
                {
                    // With no delay the purchase starts within this call; otherwise a coroutine
                    // waits m_PurchaseDelay seconds first.
                    if (m_PurchaseDelay <= 0f)
                    {
                        _InternalPurchaseTrigger(lItem);
                    }
                    else
                    {
                        StartCoroutine(_EmulateDelay(lItem));
                    }
                }
                else
                {
                    Debug.LogError(String.Format("Unable to purchase item '{0}', IAPManager not initialized.", lItem.Name));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, and no result is raised for the item here.
                Debug.LogError("Exception occurred during purchase attempt: " + ex);
            }
        }

        /// <summary>
        /// On Apple players the store replays owned purchases, which come back through
        /// ProcessPurchase and are matched by the non-consumable fallback in
        /// _ProcessPurchaseGeneric. When the store is not initialized, the callback is never
        /// invoked.
        /// </summary>
        public override void RestorePurchases(Action<bool> completeCallback)
        {
            if (!IsInitialized())
            {
                Debug.Log("Unable to restore purchases, UnityPurchaseManager has not initialized.");
                return;
            }

            // Restore purchases on Apple platforms.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");
                IAppleExtensions lAppleExtensions = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // The callback gets only the store's overall result; the restored purchases
                // themselves arrive separately through ProcessPurchase.
                lAppleExtensions.RestoreTransactions((bool lResult) =>
                {
                    if (completeCallback != null)
                    {
                        completeCallback(lResult);
                    }
                    Debug.Log("RestorePurchases continuing: " + lResult + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...                 
            else if (Application.platform == RuntimePlatform.Android ||
                     Application.platform == RuntimePlatform.WindowsEditor ||
                     Application.platform == RuntimePlatform.OSXEditor)
            {
                // Reports true to the callback even though nothing was restored.
                Debug.LogError("NOT SUPPORTED restoring purchases on this platform.");
                if (completeCallback != null)
                {
                    completeCallback(true);
                }
            }
            else
            {
                Debug.Log("No explicit process required for restoring purchases on this platform.");
                if (completeCallback != null)
                {
                    completeCallback(true);
                }
            }
        }

        /// <summary>
        /// An item without any InAppPurchaseCost is logged and not queued, so its result can only
        /// resolve through the lookup fallback in _ProcessPurchaseGeneric.
        /// </summary>
        private void PushPurchaseQueueItem(StoreItem lItem)
        {
            InAppPurchaseCost lInAppCost = null;
            for (int i = 0; i < lItem.Costs.Length; i++)
            {
                lInAppCost = lItem.Costs[i] as InAppPurchaseCost;
                if (lInAppCost != null)
                {
                    break;
                }
            }

            if (lInAppCost != null)
            {
                m_PurchaseQueue.Add(lItem);
                Debug.Log("Purchase pushed to queue:" + lItem.ItemId);
            }
            else
            {
                Debug.LogError("Expected all items in queue to have in app purchase costs. Item: " + lItem.ItemId);
            }
        }

        /// <summary>
        /// Returns and removes the oldest queued item whose first in-app cost has this identifier,
        /// or null when none matches. Example: two queued purchases of the same pack resolve in the
        /// order they were pushed.
        /// </summary>
        private StoreItem PopPurchaseQueueItem(string lIdentifier)
        {
            for (int i = 0; i < m_PurchaseQueue.Count; i++)
            {
                InAppPurchaseCost lInAppCost = ProductInfo.GetFirstInAppPurchaseCost(m_PurchaseQueue[i]);
                if (lInAppCost != null)
                {
                    string lItemIdentifier = ProductInfo.GetIAPIdentifier(lInAppCost);
                    if (lItemIdentifier == lIdentifier)
                    {
                        StoreItem lItem = m_PurchaseQueue[i];
                        m_PurchaseQueue.RemoveAt(i);
                        Debug.Log("Purchase popped from queue:" + lItem.ItemId);
                        return lItem;
                    }
                }
            }
            return null;
        }

        // IStoreListener Implementation

        /// <summary>
        /// Occurs when a non Store purchase error occurs, after a product initialization call
        /// This may be due to...
        /// Store initialization failures 
        /// i.e. a store connection issue or the user's account cannot make payments.
        /// Product detail retrieval errors 
        /// i.e. unable to get details of any configured products from the underlying store.
        /// Incorrect Configuration 
        /// i.e. duplicated products configured or product types specified are invalid on a particular store.
        /// Errors depending on platform or app distribution mechanism - e.g. on Apple platforms purchases may be restricted by parental control settings in the device.
        /// </summary>
        /// <param name="lError">L error.</param>
        public void OnInitializeFailed(InitializationFailureReason lError)
        {
            // An exception already stored from Initialize is kept rather than replaced;
            // IsInitialized stays false after this.
            Debug.LogError("Error initializing purchase system: " + lError);
            if (m_InitialisationException == null)
                m_InitialisationException = new Exception("Error initializing purchase system: " + lError);
        }


        /// <summary>
        /// Occurs when we have successfully finished initialization by retreiving the current store inventory and processing pending purchases
        /// </summary>
        /// <param name="lController">A StoreController object</param>
        /// <param name="lExtensionProvider">An extension provider object from which platform-specific functionality may be accessed</param>
        public void OnInitialized(IStoreController lController, IExtensionProvider lExtensionProvider)
        {
            Debug.Log("Successfully initialized the purchase system.");
            // These two fields are what IsInitialized checks, so purchases are possible only from
            // here on.
            m_StoreController = lController;
            m_StoreExtensionProvider = lExtensionProvider;
        }

        /// <summary>
        /// This occurs when a device successfully completes purchase of a product
        /// </summary>
        /// <param name="lResultArgs"></param> The result of the purchase  
        /// <returns></returns>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs lResultArgs)
        {
            // Returning Complete tells the store the transaction is finished even though Google
            // verification may still be running. An unknown identifier returns Pending, leaving
            // the transaction unfinished with the store.
            if (m_IAPMapping.ContainsKey(lResultArgs.purchasedProduct.definition.id))
            {
                _VerifyPurchase(lResultArgs);
                return PurchaseProcessingResult.Complete;
            }
            else
            {
                Debug.LogError(string.Format("Purchase returned but could not find StoreItem with matching id '{0}'", lResultArgs.purchasedProduct.definition.id));
                return PurchaseProcessingResult.Pending;
            }
        }

        private void _VerifyPurchase(PurchaseEventArgs lResultArgs)
        {
            if (VerifyGoogleReceipts)
            {
                // The receipt is sent as a base64 payload to the verification server, and the
                // answer arrives later in the callback below.
                SimpleVerification.VerifyGooglePlayReceipt lVerifyRequest = new SimpleVerification.VerifyGooglePlayReceipt(IAPManager.GetBas64ReceiptPayload(lResultArgs.purchasedProduct.receipt));
                lVerifyRequest.fuzznetRequestCompleteCallback = (FuzzNetRequest lResponse) =>
                {
                    if (lResponse.fuzznetError != null)
                    {
                        // Only a network access error counts as success, so a player who cannot
                        // reach the server keeps the item; any other server error rejects the
                        // purchase as SignatureInvalid.
                        if (lResponse.fuzznetError is FuzznetNetworkAccessError)
                        {
                            Debug.Log("[InAppPurchase] Unable to reach server for Google verification, giving benefit of the doubt.");
                            _ProcessPurchaseSuccess(lResultArgs);
                        }
                        else
                        {
                            Debug.Log("[InAppPurchase] Google purchase failure - receipt rejected by FuzzNet verification server.");
                            OnPurchaseFailed(lResultArgs.purchasedProduct, PurchaseFailureReason.SignatureInvalid);
                        }
                    }
                    else
                    {
                        // A null flag counts as not verified.
                        if (lVerifyRequest.IsConfirmedAndProperlySigned ?? false)
                        {
                            Debug.Log("[InAppPurchase] Google Receipt verified, is valid, signing also valid.");
                            _ProcessPurchaseSuccess(lResultArgs);
                        }
                        else
                        {
                            Debug.Log("[InAppPurchase] Google purchase failure - receipt verification check is not properly signed (or is invalid receipt).");
                            OnPurchaseFailed(lResultArgs.purchasedProduct, PurchaseFailureReason.SignatureInvalid);
                        }
                    }
                };
                m_FuzzNetter.Send(lVerifyRequest, new EvneDor.BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
            }
            else
            {
                // Logged as an error, but the purchase is still granted.
                Debug.LogError("Receipt verification disabled for this platform, will not verify purchase");
                _ProcessPurchaseSuccess(lResultArgs);
            }
        }

        /// <summary>
        /// GetProductInfo looks only at the item's first in-app cost. If the product is missing or
        /// not availableToPurchase, nothing is queued or raised. The item is queued before any
        /// result can arrive, since the emulated failure below completes synchronously and must pop
        /// it.
        /// </summary>
        private void _InternalPurchaseTrigger(StoreItem lItem)
        {
            ProductInfo lProductInfo = GetProductInfo(lItem);
            Product lProduct = m_StoreController.products.WithID(lProductInfo.IAPIdentifier);

            if (lProduct != null && lProduct.availableToPurchase)
            {
                PushPurchaseQueueItem(lItem);
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    if (m_EditorResponseTest != DebugResponseMode.Success)
                    {
                        // The debug name is parsed as a PurchaseFailureReason, e.g. UserCancelled
                        // becomes PurchaseFailureReason.UserCancelled, and OnPurchaseFailed runs
                        // at once without contacting the store.
                        OnPurchaseFailed(lProduct, (PurchaseFailureReason) Enum.Parse(typeof(PurchaseFailureReason), m_EditorResponseTest.ToString()));
                        return;
                    }
                }
                Debug.Log(string.Format("Attempting async purchase of item '{0}'", lItem.Name));
                m_StoreController.InitiatePurchase(lProduct);
            }
            return;
        }

        /// <summary>
        /// A queued item wins. With none queued, only a non-consumable product falls back to its
        /// FirstItem, which is how restored purchases resolve. Consumables outside the queue and
        /// unknown identifiers return null, and callers then raise no result.
        /// </summary>
        private IAPManager.IAPProvider.PurchaseResult _ProcessPurchaseGeneric(Product lProduct)
        {
            IAPManager.IAPProvider.PurchaseResult lResult = new IAPManager.IAPProvider.PurchaseResult();

            StoreItem lItem = PopPurchaseQueueItem(lProduct.definition.id);
            if (lItem != null)
            {
                lResult.Item = lItem;
            }
            else
            {
                ProductInfo lInfo = GetProductInfo(lProduct.definition.id);
                if (lInfo != null)
                {
                    if (!lInfo.Consumable)
                    {
                        lResult.Item = lInfo.FirstItem;
                    }
                    else
                    {
                        Debug.LogError(string.Format("Expected all consumable purchases to have been in the PurchaseQueue. Only Non-Consumable purchases can be completed without being in the queue because of RestorePurchases. Ignoring Item: {0} {1}", lInfo.FirstItem.ItemId, lInfo.FirstItem.Name));
                        return null;
                    }
                }
                else
                {
                    Debug.LogError(string.Format("Purchase failed but could not find store item with matching id '{0}'", lProduct.definition.id));
                    return null;
                }
            }

            // Price, currency and store-specific ID come from the store's product metadata, so
            // they are filled for successes and failures alike.
            lResult.LocalPrice = lProduct.metadata.localizedPrice;
            lResult.PlatformSpecificId = lProduct.definition.storeSpecificId;
            lResult.CurrencyCode = lProduct.metadata.isoCurrencyCode;

            return lResult;
        }

        private void _ProcessPurchaseSuccess(PurchaseEventArgs lResultArgs)
        {
            if (lResultArgs.purchasedProduct != null && lResultArgs.purchasedProduct.definition != null)
            {
                Debug.Log(string.Format("Purchase Success for '{0}'", lResultArgs.purchasedProduct.definition.id));
            }
            else
            {
                Debug.LogError("Purchase success but purchasedProduct info is null");
            }

            // A null result means no completion is raised for this purchase.
            IAPManager.IAPProvider.PurchaseResult lResult = _ProcessPurchaseGeneric(lResultArgs.purchasedProduct);
            if (lResult != null)
            {
                lResult.Success = true;
                lResult.Error = null;
                lResult.Receipt = lResultArgs.purchasedProduct.receipt;
                _OnPurchaseComplete(lResult);
            }
        }

        /// <summary>
        /// Called by the store, by the receipt check and by the editor failure emulation. Error
        /// carries the reason's name, such as "PaymentDeclined", and Receipt is cleared.
        /// </summary>
        public void OnPurchaseFailed(Product lProduct, PurchaseFailureReason lReason)
        {
            Debug.LogError(string.Format("Purchase Failed for '{0}': {1}", lProduct.definition.id, lReason));

            IAPManager.IAPProvider.PurchaseResult lResult = _ProcessPurchaseGeneric(lProduct);
            if (lResult != null)
            {
                lResult.Success = false;
                lResult.Error = lReason.ToString();
                lResult.Receipt = null;
                _OnPurchaseComplete(lResult);
            }
        }

        /// <summary>
        /// Count is re-checked on each pass, so actions queued while draining still run in the same
        /// frame.
        /// </summary>
        void Update()
        {
            while (m_PendingActions.Count > 0)
            {
                m_PendingActions.Dequeue()();
            }
        }

        /// <summary>
        /// Only the first InAppPurchaseCost is checked; if its identifier is unmapped, the result
        /// is null even when a later cost would match.
        /// </summary>
        private ProductInfo GetProductInfo(StoreItem lItem)
        {
            for (int i = 0; i < lItem.Costs.Length; i++)
            {
                InAppPurchaseCost lCost = lItem.Costs[i] as InAppPurchaseCost;
                if (lCost != null)
                {
                    string lIdentifier = ProductInfo.GetIAPIdentifier(lCost);
                    ProductInfo lInfo;
                    if (m_IAPMapping.TryGetValue(lIdentifier, out lInfo))
                    {
                        return lInfo;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        private ProductInfo GetProductInfo(string lIAPIdentifier)
        {
            ProductInfo lInfo;
            if (m_IAPMapping.TryGetValue(lIAPIdentifier, out lInfo))
            {
                return lInfo;
            }
            return null;
        }

        /// <summary>
        /// Returns the store's localized price text, or null before OnInitialized or when the store
        /// has no product with that identifier.
        /// </summary>
        public override string GetCostOfItem(InAppPurchaseCost lCost)
        {
            if (m_StoreController != null)
            {
                string lIdentifier = ProductInfo.GetIAPIdentifier(lCost);
                Product lProduct = m_StoreController.products.WithID(lIdentifier);
                if (lProduct != null)
                {
                    return lProduct.metadata.localizedPriceString;
                }
            }
            return null;
        }

        public void SetPurchaseDelay(float lDelayInSeconds)
        {
            m_PurchaseDelay = lDelayInSeconds;
        }

        /// <summary>
        /// Uses unscaled time so the wait continues while Time.timeScale is 0; at 60 frames per
        /// second, a 0.5 second delay takes about 30 frames.
        /// </summary>
        private IEnumerator _EmulateDelay(StoreItem lItem)
        {
            Debug.LogWarning(string.Format("Emulating delay on purchase of item {0} for {1} seconds", lItem.Name, m_PurchaseDelay));
            float lTime = 0f;
            while (lTime < m_PurchaseDelay)
            {
                lTime += Time.unscaledDeltaTime;
                yield return null;
            }

            _InternalPurchaseTrigger(lItem);
        }
    }
}

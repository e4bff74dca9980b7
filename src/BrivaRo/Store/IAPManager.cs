/*
 * Chooses and exposes one in-app purchase provider for the whole game. Awake stores the provider
 * from GetProvider in the static Provider property, so Provider is null until some IAPManager has
 * woken, and a later Awake replaces it. By default GetProvider adds a UnityIAPProvider component
 * to the same game object, and subclasses can override it. Providers report each purchase through
 * the OnPurchaseComplete event, which derived classes raise by calling _OnPurchaseComplete.
 */
using System.Collections.Generic;
using EvneDor.Store.Core;
using BrivaRo;
using UnityEngine;
using BrivaRo.Store;
using System;
using System.Text;

namespace BrivaRo.Store
{
	/// <summary>
	/// In App Purchases Manager component.
	/// </summary>
	public class IAPManager : MonoBehaviour
	{
        public static IAPProvider Provider { get; protected set; }

        public void Awake()
        {
            Provider = GetProvider();
            Debug.Log($"IAPProvider has been set to type: {Provider.GetType().Name}");
        }

        protected virtual IAPProvider GetProvider()
        {
            IAPProvider provider = null;
            provider = gameObject.AddComponent<UnityIAPProvider>();
            return provider;
        }

        /// <summary>
        /// Parses the receipt as JSON, reads its "Payload" string and returns that string's UTF-8
        /// bytes in Base64, so a payload "ab" gives "YWI=". A null or empty receipt gives an empty
        /// string.
        /// </summary>
        public static string GetBas64ReceiptPayload(string lReceipt)
        {
            if (string.IsNullOrEmpty(lReceipt))
            {
                return string.Empty;
            }
            var lDict = MiniJSON.Json.Deserialize(lReceipt) as Dictionary<string, object>;
            var lPayload = lDict["Payload"] as string;
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(lPayload));
        }

        /// <summary>
        /// Callers give the store fronts to Prepare, check IsInitialized, then call Purchase and
        /// wait for the completion event.
        /// </summary>
        public abstract class IAPProvider : MonoBehaviour
        {
            public delegate void PurchaseCompleteHandler(PurchaseResult lResult);
            public event PurchaseCompleteHandler OnPurchaseComplete;

            public class PurchaseResult
            {
                public bool Success;
                public string Error;
                public StoreItem Item;
                public string PlatformSpecificId;
                public string CurrencyCode;
                public decimal LocalPrice;
                public string Receipt;
            }

            public abstract void Prepare(StoreFront[] lStoreFronts);
            public abstract bool IsInitialized();
            public abstract void Purchase(StoreItem lItem);
            public abstract void RestorePurchases(Action<bool> completeCallback);
            public abstract string GetCostOfItem(InAppPurchaseCost lCost);

            protected virtual void _OnPurchaseComplete(PurchaseResult lResult)
            {
                if (OnPurchaseComplete != null)
                {
                    OnPurchaseComplete(lResult);
                }
            }

        }


        /// <summary>
        /// Works without any store: Prepare only marks it initialised, Purchase raises a successful
        /// result at once, and restore always reports true.
        /// </summary>
        public class NullIAPProvider : IAPProvider
        {
            private bool m_Initialised;

            public override void Prepare(StoreFront[] lStoreFronts)
            {
                m_Initialised = true;
            }

            public override bool IsInitialized()
            {
                return m_Initialised;
            }

            public override void Purchase(StoreItem lItem)
            {
                Debug.Log("NullIAPProvider purchased: " + lItem);
                _OnPurchaseComplete(new PurchaseResult()
                {
                    CurrencyCode = "en",
                    Item = lItem,
                    LocalPrice = 1,
                    PlatformSpecificId = "dummy.iap",
                    Success = true
                });
            }

            public override void RestorePurchases(Action<bool> completeCallback)
            {
                Debug.Log("NullIAPProvider RestorePurchase ");
                completeCallback(true);
            }

            public override string GetCostOfItem(InAppPurchaseCost lCost)
            {
                return "$0.01";
            }
        }
	}
}

// Stands in for Unity IAP's store controller: declines every purchase (PaymentDeclined) unless a test set UnityPurchasing.TestPaysNextPurchase.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public class PurchasingManager : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly IStoreListener m_Listener;
        /// <summary>
        /// Ownership lives only in this instance, so a new Initialize starts with none, while a
        /// real store keeps it across sessions.
        /// </summary>
        private readonly List<Product> m_OwnedNonConsumables = new List<Product>();

        public ProductCollection products { get; private set; }

        public PurchasingManager(IStoreListener pListener, ProductCollection pProducts)
        {
            m_Listener = pListener;
            products = pProducts;
        }

        public void InitiatePurchase(Product product)
        {
            bool lPays = UnityPurchasing.TestPaysNextPurchase;
            UnityPurchasing.TestPaysNextPurchase = false;
            ServiceLoop.Later(() =>
            {
                if (!lPays)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = CreateReceipt(product);
                if (product.definition.type == ProductType.NonConsumable && !m_OwnedNonConsumables.Contains(product))
                {
                    m_OwnedNonConsumables.Add(product);
                }
                // The returned result is ignored, so Pending and Complete act the same here; Unity
                // IAP keeps a Pending purchase open until it is confirmed.
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>()
        {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>
        /// Hands the paid non-consumables to the game again, then answers true.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            ServiceLoop.Later(() =>
            {
                for (int i = 0; i < m_OwnedNonConsumables.Count; i++)
                {
                    m_Listener.ProcessPurchase(new PurchaseEventArgs(m_OwnedNonConsumables[i]));
                }
                callback(true);
            });
        }

        /// <summary>
        /// Unity's receipt form; the Google purchase data is unsigned, as no store signed it.
        /// </summary>
        private static string CreateReceipt(Product pProduct)
        {
            string lTransactionId = Guid.NewGuid().ToString("N");
            string lPurchaseData = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", lTransactionId },
                { "productId", pProduct.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }
            }, s_Json);
            string lPayload = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "json", lPurchaseData },
                { "signature", string.Empty }
            }, s_Json);
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", lTransactionId },
                { "Payload", lPayload }
            }, s_Json);
        }
    }
}

/*
 * Runs time-limited promotions from remote config: it parses sale data and promotions from the
 * "DiscountMgr" config value and binds them to the store's items whenever store fronts load. Each
 * frame on the main menu it activates promotions whose window contains the current UTC time and
 * deactivates expired ones. The A/B test index picked for each promotion is saved in user
 * settings, so a player keeps the same group across sessions. Upcoming starts, ends and midway
 * points are queued as local notifications, and config updates are put off until Update runs
 * outside Endless and Boss play.
 */
using EvneDor.Store;
using EvneDor.Store.Core;
using SoldaTo;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Discounts
{
    public class DiscountManager : SingletonMonoBehaviour<DiscountManager>
    {
        public const bool LogToConsole = false;

        /// <summary>
        /// Set by the config update event and consumed in Update, so reparsing happens in the main
        /// loop and never during Endless or Boss states.
        /// </summary>
        private bool m_ServerSalesDataUpdatePending;

        /// <summary>
        /// Every parsed promotion, active or not; replaced only when new config brings a Promotions
        /// list.
        /// </summary>
        private List<PromotionView> m_AllPromotions = new List<PromotionView>();
        /// <summary>
        /// Subset of m_AllPromotions currently applied to the store, in activation order;
        /// ActivatePromotions keeps each entry unique.
        /// </summary>
        private List<PromotionView> m_ActivePromotions = new List<PromotionView>();
        public List<PromotionView> ActivePromotions { get { return m_ActivePromotions; } }

        private DiscountPrefsData m_PrefsData = null;

        private void Start()
        {
            m_ServerSalesDataUpdatePending = false;
            // Preferences load first because SetSalesDataFromServer can reach ActivatePromotions
            // through OnStoreFrontsUpdated, and that reads m_PrefsData.
            LoadPreferences();

            if (HTR2GlobalConfig.Instance.IsLoaded)
                SetSalesDataFromServer();

            HTR2GlobalConfig.Instance.OnValuesUpdated += () => { m_ServerSalesDataUpdatePending = true; };
            StoreManager.Instance.OnStoreItemPurchased += OnStoreItemPurchased;

            MiderelNotificationMgr.Instance.OnIdleNotificationCreate += CreateIdleNotifications;
            MiderelNotificationMgr.Instance.OnLocalNotificationsCreate += CreateMidwayNotifications;

            MoonBug.AddFunction(-1, "DiscountMgr - AB distribution Test", TestRandomABSelection);
            MoonBug.AddFunction(-1, "DiscountMgr - Reselect AB Group", DebugForceChangeABGroup);
        }

        private void Update()
        {
            // No config reload, activation or expiry happens while a run or boss fight is in
            // progress.
            if (GameController.Instance.state == GameController.State.Endless ||
                GameController.Instance.state == GameController.State.Boss)
            {
                return;
            }

            if (m_ServerSalesDataUpdatePending)
            {
                m_ServerSalesDataUpdatePending = false;
                SetSalesDataFromServer();
            }

            // Activation and expiry are checked only while the main menu is the top screen, so a
            // sale that ends mid-run stays applied until the player returns there.
            if (UIScreen.TopScreen == MainMenuScreen.Instance)
                DiscountManager.Instance.UpdateActiveSales();
        }

        [ContextMenu("Debug - SetSalesDataFromServer")]
        private void SetSalesDataFromServer()
        {
            object configData;
            if (HTR2GlobalConfig.Instance.TryGetValue("DiscountMgr", out configData))
            {
                // Subscribe to event to ensure StoreFronts are loaded /updated during UpdateActiveSales()
                StoreManager.Instance.OnStoreFrontsUpdated -= OnStoreFrontsUpdated;
                // Removing before adding keeps exactly one subscription however often config is
                // reloaded.
                StoreManager.Instance.OnStoreFrontsUpdated += OnStoreFrontsUpdated;

                Dictionary<string, object> dict = configData as Dictionary<string, object>;
                if (dict != null)
                {
                    SaleDataDictionary sales = new SaleDataDictionary();

                    object salesList;
                    if (dict.TryGetValue("SaleDataList", out salesList))
                    {
                        List<object> list = salesList as List<object>;
                        if (list != null)
                        {
                            // Sales must be parsed before promotions, because each A/B test
                            // resolves its SaleIdentifier against this dictionary; without a
                            // SaleDataList every test fails to resolve and promotions end up with
                            // no tests.
                            sales.Deserialize(list, new DefaultSalesDataFactory());
                        }
                    }

                    object promos;
                    if (dict.TryGetValue("Promotions", out promos))
                    {
                        List<object> promoList = promos as List<object>;
                        if (promoList != null)
                        {
                            List<PromotionData> promotions = new List<PromotionData>();
                            for (int i = 0; i < promoList.Count; i++)
                            {
                                Dictionary<string, object> promoDetails = (Dictionary<string, object>)promoList[i];
                                PromotionData promo = new PromotionData();
                                promo.Deserialize(promoDetails, sales);
                                promotions.Add(promo);
                            }

                            // Promotions are replaced only when a Promotions list is present;
                            // config without one leaves the previous set in place.
                            SetPromoData(promotions);
                        }
                    }
                }
            }
        }

        private string FormatDate(DateTime lTime)
        {
            return string.Format("{0} {1}", lTime.DayOfWeek, lTime);
        }

        private void SetPromoData(List<PromotionData> lPromotionData)
        {
            // Current discounts are removed before the list is cleared; otherwise they would stay
            // applied with no view left to undo them.
            DeactivateActivePromotions();

            m_AllPromotions.Clear();
            StringBuilder logPromos = new StringBuilder();
            logPromos.AppendFormat("[DiscountMgr] Found {0} promotions:\n", lPromotionData.Count);

            for (int i = 0; i < lPromotionData.Count; i++)
            {
                PromotionView promo = new PromotionView(lPromotionData[i]);
                logPromos.AppendFormat(" {0} Starts (LocalTime): {1} \tEnds: {2} \tMidway Notification: {3} \tName:{4}\n",
                    i, 
                    FormatDate(promo.StartDateUTC.ToLocalTime()),
                    FormatDate(promo.EndDateUTC.ToLocalTime()),
                    FormatDate(promo.MidwayNotificationDateUTC.ToLocalTime()),
                    promo.Name);

                m_AllPromotions.Add(promo);
            }

            MoonBug.Log(logPromos.ToString());

            // If store fronts already exist, the new promotions are bound now; otherwise the
            // OnStoreFrontsUpdated subscription binds them when the fronts arrive.
            if (StoreManager.Instance.StoreFrontList != null)
                OnStoreFrontsUpdated();
        }

        /// <summary>
        /// Flattens every item of every store front into one id lookup, gives it to each promotion,
        /// then re-evaluates activation. Add throws if two store fronts share an item id.
        /// </summary>
        public void InitialiseSalesDataWithStoreFronts(StoreFront[] lStoreFronts)
        {
            // Discounts are undone before each promotion is rebound to the store data;
            // UpdateActiveSales then reapplies whichever promotions are still in their window.
            DeactivateActivePromotions();

            Dictionary<int, StoreItem> storeItems = new Dictionary<int, StoreItem>();
            for (int i = 0; i < lStoreFronts.Length; i++)
            {
                for (int j = 0; j < lStoreFronts[i].Items.Length; j++)
                {
                    StoreItem item = lStoreFronts[i].Items[j];
                    storeItems.Add(item.ItemId, item);
                }
            }

            for (int i = 0; i < m_AllPromotions.Count; i++)
            {
                m_AllPromotions[i].InitialiseWithStoreData(storeItems);
            }

            UpdateActiveSales();
        }
        
        private void OnStoreItemPurchased(StoreItem lItem)
        {
            // Only discounted purchases matter; the first active promotion that owns a discount
            // view for this item id is told of the purchase.
            if(lItem.IsDiscounted)
            {
                PromotionView parentPromo = null;
                DiscountView parentDiscount = null;

                for (int i = 0; i < m_ActivePromotions.Count; i++)
                {
                    parentDiscount = m_ActivePromotions[i].FindDiscountViewForDiscountItem(lItem.ItemId);
                    if(parentDiscount != null)
                    {
                        parentPromo = m_ActivePromotions[i];
                        break;
                    }
                }

                if(parentPromo != null)
                {
                    parentPromo.OnStoreItemPurchased(parentDiscount);
                }
                else
                {
                    MoonBug.LogWarning("[DiscountMgr] Discounted item purchased, but not found in an active sale of Discount manager. Item:" + lItem.Name, Application.isEditor);
                }
            }
        }

        [ContextMenu("Debug - OnStoreFrontsUpdated")]
        private void OnStoreFrontsUpdated()
        {
            InitialiseSalesDataWithStoreFronts(StoreManager.Instance.StoreFrontList);
        }

        [ContextMenu("Debug - DeactivateActiveSales")]
        private void DeactivateActivePromotions()
        {
            // Walks backwards because DeactivateSale removes the entry from m_ActivePromotions.
            int i = m_ActivePromotions.Count;
            while (--i >= 0)
                DeactivateSale(m_ActivePromotions[i]);
        }

        private void ActivatePromotions(PromotionView lPromoView)
        {
            if (m_ActivePromotions.Contains(lPromoView))
                return;

            MoonBug.Log(string.Format("[DiscountMgr] Activating promotion: {0} Starts at: {1} Ends at: {2} (LocalTime) ", lPromoView.Name, lPromoView.StartDateUTC.ToLocalTime(), lPromoView.EndDateUTC.ToLocalTime()));

            // The stored index, or -1 when there is none, goes to ApplyDiscounts, and the index
            // the view ends up with is saved back, so later activations reuse the same A/B group.
            int testIndex = m_PrefsData.FindTestIndex(lPromoView.Name);
            lPromoView.ApplyDiscounts(testIndex);
            m_PrefsData.AddTestIndex(lPromoView.Name, lPromoView.ABTestIndex);
            // AddTestIndex always marks the data dirty, so this always writes the setting.
            SavePreferences();

            m_ActivePromotions.Add(lPromoView);
        }

        private void DeactivateSale(PromotionView lPromoView)
        {
            // Views not in the active list are ignored, so a second deactivation does nothing.
            int saleActiveIndex = m_ActivePromotions.IndexOf(lPromoView);
            if (saleActiveIndex == -1)
                return;

            MoonBug.Log(string.Format("[DiscountMgr] De-activating sale: {0} Started at: {1} Ends at: {2} (LocalTime) ", lPromoView.Name, lPromoView.StartDateUTC.ToLocalTime(), lPromoView.EndDateUTC.ToLocalTime()));

            lPromoView.RemoveDiscounts();
            m_ActivePromotions.RemoveAt(saleActiveIndex);
        }

        [ContextMenu("Debug - UpdateActiveSales")]
        public void UpdateActiveSales()
        {
            // One UTC timestamp serves the whole pass so the expiry and start checks agree.
            DateTime now = DateTime.UtcNow;

            int i = m_ActivePromotions.Count;
            while (--i >= 0)
            {
                PromotionView promo = m_ActivePromotions[i];
                if (promo.EndDateUTC < now)
                {
                    DeactivateSale(promo);
                }
            }

            for (int j = 0; j < m_AllPromotions.Count; j++)
            {
                PromotionView promo = m_AllPromotions[j];

                if (m_ActivePromotions.Contains(promo))
                    continue;

                // Both bounds are strict: with start 10:00 and end 12:00, now 11:00 activates,
                // while now 10:00 or 12:00 does not. The promotion must also be in the Ready
                // state.
                if (promo.StartDateUTC < now && now < promo.EndDateUTC && promo.State == PromotionView.eState.Ready)
                {
                    ActivatePromotions(promo);
                }
            }
        }

        /// <summary>
        /// Queues a start notice (priority 12) for promotions not yet started and an end notice
        /// (priority 11) for those not yet ended, both at the player's chosen local time; a
        /// promotion that has not started gets both.
        /// </summary>
        private void CreateIdleNotifications(MiderelNotificationCollection collection, Int32 localTimeHour, Int32 localTimeMinutes)
        {
            DateTime now = DateTime.UtcNow;

            for (int i = 0; i < m_AllPromotions.Count; ++i)
            {
                PromotionView promo = m_AllPromotions[i];

                if (now < promo.StartDateUTC)
                {
                    Int32 dayOffset = NotificationUtils.CalculateNotificationDayOffset(true, promo.StartDateUTC, localTimeHour, localTimeMinutes);
                    collection.TryAdd(new MiderelNotificationData {
                        dayOffset   = dayOffset,
                        message     = LocalisationManager.Instance.GetLocalisation(promo.NotifTextStart),
                        priority    = 12,
                        localHour   = localTimeHour,
                        localMinute = localTimeMinutes
                    });
                }

                if (now < promo.EndDateUTC)
                {
                    // The end notice's day is computed from two hours before the end, e.g. an end
                    // at 01:00 UTC is measured from 23:00 the previous day.
                    Int32 dayOffset = NotificationUtils.CalculateNotificationDayOffset(false, promo.EndDateUTC.AddHours(-2.0), localTimeHour, localTimeMinutes);
                    collection.TryAdd(new MiderelNotificationData
                    {
                        dayOffset = dayOffset,
                        message = LocalisationManager.Instance.GetLocalisation(promo.NotifTextEnd),
                        priority = 11,
                        localHour = localTimeHour,
                        localMinute = localTimeMinutes
                    });
                }
            }
        }

        /// <summary>
        /// Queues one notice for each promotion whose midway time is still ahead, timed at that
        /// moment's own hour and minute instead of a player-chosen time.
        /// </summary>
        private void CreateMidwayNotifications(MiderelNotificationCollection collection)
        {
            DateTime now = DateTime.UtcNow;

            for (Int32 i = 0; i < m_AllPromotions.Count; ++i)
            {
                PromotionView promo = m_AllPromotions[i];

                if (now < promo.MidwayNotificationDateUTC)
                {
                    // The offset uses the UTC hour and minute, while the stored localHour and
                    // localMinute are converted to local time.
                    Int32 dayOffset = NotificationUtils.CalculateNotificationDayOffset(false, promo.MidwayNotificationDateUTC, promo.MidwayNotificationDateUTC.Hour, promo.MidwayNotificationDateUTC.Minute);
                    collection.TryAdd(new MiderelNotificationData {
                        dayOffset   = dayOffset,
                        message     = LocalisationManager.Instance.GetLocalisation(promo.NotifTextMidway),
                        priority    = 10,
                        localHour   = promo.MidwayNotificationDateUTC.ToLocalTime().Hour,
                        localMinute = promo.MidwayNotificationDateUTC.ToLocalTime().Minute
                    });
                }
            }
        }

        public PromotionView GetFirstActivePromotion()
        {
            if (m_ActivePromotions.Count > 0)
                return m_ActivePromotions[0];

            return null;
        }

        /// <summary>
        /// Scans active promotions in activation order and returns the first whose current sale is
        /// of type T, or null.
        /// </summary>
        public T GetFirstActiveSale<T>() where T : SaleBase
        {
            for (int i = 0; i < m_ActivePromotions.Count; i++)
            {
                if(m_ActivePromotions[i].m_ActiveSale is T)
                    return (T)m_ActivePromotions[i].m_ActiveSale;
            }

            return null;
        }

        [ContextMenu("Test AB Group Distributions")]
        private void TestRandomABSelection()
        {
            for (int i = 0; i < m_AllPromotions.Count; i++)
            {
                m_AllPromotions[i].RandomTest();
            }
        }
        [ContextMenu("Debug - Re select AB group")]
        private void DebugForceChangeABGroup()
        {
            // Deactivating first lets the next UpdateActiveSales reactivate promotions against a
            // fresh preference record, where FindTestIndex returns -1.
            DeactivateActivePromotions();
            ClearPreferences();
        }

        #region Preference Data

        /// <summary>
        /// Serialised by JsonUtility into the user setting; holds at most kMaxHistory
        /// promotion-to-index entries, oldest first.
        /// </summary>
        [System.Serializable]
        private class DiscountPrefsData
        {
            private const int kMaxHistory = 5;
            [SerializeField]
            private List<SelectedABTests> SelectedABTests = new List<SelectedABTests>();

            /// <summary>
            /// JsonUtility does not serialise properties, so this starts false after loading and
            /// only tracks unsaved changes in memory.
            /// </summary>
            public bool IsDirty { get; set; }

            public void AddTestIndex(string lPromoName, int lTestIndex)
            {
                // Drops any earlier entries for the same promotion, walking backwards so removals
                // do not skip elements.
                int testCount = SelectedABTests.Count;
                while (--testCount >= 0)
                {
                    if(SelectedABTests[testCount].PromotionName == lPromoName)
                    {
                        SelectedABTests.RemoveAt(testCount);
                    }
                }

                // Evicts the oldest entry to cap the list, e.g. with entries for A to E, adding F
                // drops A.
                if (SelectedABTests.Count >= kMaxHistory)
                    SelectedABTests.RemoveAt(0);

                SelectedABTests.Add(new SelectedABTests()
                {
                    PromotionName = lPromoName,
                    TestIndex = lTestIndex
                });
                IsDirty = true;
            }

            /// <summary>
            /// Returns the first stored index for the name, or -1 when the promotion has no saved
            /// group.
            /// </summary>
            public int FindTestIndex(string lPromoName)
            {
                for (int i = 0; i < SelectedABTests.Count; i++)
                {
                    if (SelectedABTests[i].PromotionName == lPromoName)
                        return SelectedABTests[i].TestIndex;
                }

                return -1;
            }
        }

        [System.Serializable]
        private class SelectedABTests
        {
            public string PromotionName;
            public int TestIndex;
        }

        public void LoadPreferences()
        {
            if (m_PrefsData == null)
            {
                string dataString;
                User.Instance.GetSetting("DiscountMgr.Data", out dataString);
                if (!string.IsNullOrEmpty(dataString))
                {
                    m_PrefsData = JsonUtility.FromJson<DiscountPrefsData>(dataString);
                }
                else
                {
                    m_PrefsData = new DiscountPrefsData();
                }
            }
        }

        /// <summary>
        /// lForce writes even when nothing changed, which ClearPreferences needs so it can
        /// overwrite saved data with an empty record.
        /// </summary>
        public void SavePreferences(bool lForce = false)
        {
            if(m_PrefsData.IsDirty || lForce)
            {
                User.Instance.SetSetting("DiscountMgr.Data", JsonUtility.ToJson(m_PrefsData));
                m_PrefsData.IsDirty = false;
            }

        }

        [ContextMenu("Debug - Clear saved AB test groups")]
        public void ClearPreferences()
        {
            m_PrefsData = new DiscountPrefsData();
            SavePreferences(true);
        }

        #endregion
    }
}

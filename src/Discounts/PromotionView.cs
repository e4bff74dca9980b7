using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvneDor.Store.Core;
using UnityEngine;

namespace Discounts
{
    /// <summary>
    /// Wraps one server-defined promotion; it moves from WaitingForStoreData to Ready to Activated
    /// and back to Ready as discounts are applied and removed.
    /// </summary>
    public class PromotionView
    {
        //Constructor
        public PromotionView(PromotionData lData)
        {
            m_Data = lData;

            // Dates are expected in epoch milliseconds. Values under kYear2000 suggest seconds
            // were sent, but they are only logged and still converted below.
            if (m_Data.StartDateLocal < kYear2000 || m_Data.EndDateLocal < kYear2000)
            {
                MoonBug.LogError("Invalid dates in sale data for sale: " + lData.Name +
                                 " They are before the year 2000, you should use millisecond times", Application.isEditor);
            }

            // Zero means no midway notification, so it is exempt from the threshold check.
            if (m_Data.MidwayNotificationDateLocal != 0 && m_Data.MidwayNotificationDateLocal < kYear2000)
            {
                MoonBug.LogError(
                    "Invalid date for MidwayNotificationDateLocal in sale data for sale: " + lData.Name +
                    " They are before the year 2000, you should use millisecond times", Application.isEditor);
            }

            // The server values are treated as local epoch times and shifted by this device's
            // current UTC offset.
            StartDateUTC = ConvertEpochLocalToUTC(m_Data.StartDateLocal);
            EndDateUTC = ConvertEpochLocalToUTC(m_Data.EndDateLocal);
            MidwayNotificationDateUTC = ConvertEpochLocalToUTC(m_Data.MidwayNotificationDateLocal);

            // A midway time after the end is logged and reset to the epoch-zero conversion rather
            // than rejected.
            if (MidwayNotificationDateUTC > EndDateUTC)
            {
                MoonBug.LogError(
                    "Invalid date for MidwayNotificationDateLocal in sale data for sale: " + lData.Name + " Its AFTER the sale has finished", Application.isEditor);
                MidwayNotificationDateUTC = ConvertEpochLocalToUTC(0);
            }
            

            //Set defaults
            NotifTextStart = LocalisationEnum.PushNotification_Sale1;
            // These defaults stay in place when the data string is empty or fails to parse.
            NotifTextMidway = LocalisationEnum.PushNotification_Sale2;
            NotifTextEnd = LocalisationEnum.PushNotification_Sale4;

            //Parse from data
            LocalisationEnum LocalisationID;
            if (!string.IsNullOrEmpty(m_Data.NotifTextStart) && TryParseLocalisation(m_Data.NotifTextStart, out LocalisationID))
            {
                NotifTextStart = LocalisationID;
            }
            if (!string.IsNullOrEmpty(m_Data.NotifTextMidway) && TryParseLocalisation(m_Data.NotifTextMidway, out LocalisationID))
            {
                NotifTextMidway = LocalisationID;
            }
            if (!string.IsNullOrEmpty(m_Data.NotifTextEnd) && TryParseLocalisation(m_Data.NotifTextEnd, out LocalisationID))
            {
                NotifTextEnd = LocalisationID;
            }

            // Every new view waits for store data, whatever its dates are.
            State = eState.WaitingForStoreData;
            // -1 means no A/B group has been chosen yet.
            ABTestIndex = -1;

        }

        public DateTime StartDateUTC { get; private set; }
        public DateTime EndDateUTC { get; private set; }
        public DateTime MidwayNotificationDateUTC { get; private set; }
        public LocalisationEnum NotifTextStart { get; private set; }
        public LocalisationEnum NotifTextMidway { get; private set; }
        public LocalisationEnum NotifTextEnd { get; private set; }

        //The ABTest group that was selected for this sale
        public int ABTestIndex { get; private set; }

        public ABTestData ABTestData
        {
            get
            {
                // The index is used as is. Only -1 is treated as "none".
                if (ABTestIndex != -1)
                {
                    return m_Data.ABTests[ABTestIndex];
                }
                else
                {
                    //An invalid index was chosen
                    return null;
                }
            }
        }

        /// <summary>
        /// Subtracts the device's current local-to-UTC offset. For example, at UTC+1 an offset of
        /// 3,600,000 ms is removed from the input.
        /// </summary>
        static private DateTime ConvertEpochLocalToUTC(long lEpochLocal)
        {
            //NOTE - Sales are client defined and server driven so all timezones offsets really need to be set server side
            TimeSpan DateTimeOffset = System.DateTime.Now - System.DateTime.UtcNow;
            // The offset is taken now, not at the input's date, so a daylight-saving change
            // between the two is not accounted for.
            DateTime UTCtime = EvneDor.FuzzNetTime.ConvertToDateTime(lEpochLocal - (long)DateTimeOffset.TotalMilliseconds, true);
            return UTCtime;
        }

        /// <summary>
        /// Logs unknown names but never throws. The caller keeps its default when this returns
        /// false.
        /// </summary>
        private static bool TryParseLocalisation(string lLocaleStr, out LocalisationEnum lLocaleId)
        {
            if (EnumExtensions.TryParse<LocalisationEnum>(lLocaleStr, out lLocaleId))
            {
                return true;
            }
            else
            {
                MoonBug.LogError("[DiscountMgr] Unknown localisation in server data: " + lLocaleStr, false);
            }
            return false;
        }
        
        //Accessors
        public string Name { get { return m_Data.Name; } }

        //Query if the promo view has all the store items necessary to apply the discounts
        public bool StoreFrontsHasItems(Dictionary<int, StoreItem> lStoreItemDictionary)
        {
            // Without this check, a null ABTests array would reach the data's own item check and
            // the indexing in ApplyDiscounts.
            if (m_Data.ABTests == null)
            {
                Debug.LogError("Expected sale data to have ABTests. But none found in: " + Name);
                return false;
            }

            return m_Data.StoreFrontsHasItems(lStoreItemDictionary);
        }

        /// <summary>
        /// Called when the store data is initialised (or updated).  If the store data is right for the sale then it will transition the sale to its ready state 
        /// </summary>
        /// <param name="lStoreItemDictionary"></param>
        public void InitialiseWithStoreData(Dictionary<int, StoreItem> lStoreItemDictionary)
        {
            // An active sale keeps its current dictionary and state; the new store data is ignored
            // apart from the log.
            if (State == eState.Activated)
            {
                Debug.LogError("Did not expect any sales to be active when updated with new store item data. " + Name);
            }
            else
            {
                // The dictionary is kept only when every referenced item exists, so ApplyDiscounts
                // builds views against a complete store.
                if (StoreFrontsHasItems(lStoreItemDictionary))
                {
                    State = eState.Ready;
                    m_StoreItemDictionary = lStoreItemDictionary;
                }
                else
                {
                    State = eState.WaitingForStoreData;
                    m_StoreItemDictionary = null;
                }
            }
        }

        //Picks a random AB test index according to the weights set in the ABTests server data
        public int SelectRandomTestIndex()
        {
            // Weights are summed including zero and negative values. The pick loop below skips
            // entries at or below zero.
            float TotalWeight = 0;
            for (int i = 0; i < m_Data.ABTests.Length; i++)
            {
                TotalWeight += m_Data.ABTests[i].Weight;
            }
            
            // Seeded from the clock, so calls within the same tick produce the same pick.
            System.Random random = new System.Random((int)(DateTime.Now.Ticks % int.MaxValue));
            // Rand falls in [0, TotalWeight). With weights 1 and 3, a Rand below 1 picks index 0,
            // and anything else picks index 1.
            float Rand = random.NextFloat(0, TotalWeight);
            TotalWeight = 0;
            for (int i = 0; i < m_Data.ABTests.Length; i++)
            {
                if (m_Data.ABTests[i].Weight > 0)
                {
                    TotalWeight += m_Data.ABTests[i].Weight;
                    // Using >= means a Rand exactly on a boundary picks the earlier group.
                    if(TotalWeight >= Rand )
                    {
                        return i;
                    }
                }
            }

            //This shouldn't be possible if the data was set up right, so we should never drop out of the loop
            return -1;
        }

        /// <summary>
        /// For testing random AB test selection works as expected
        /// </summary>
        public void RandomTest()
        {
            // This is diagnostic only. It runs 100,000 selections and logs the worst deviation
            // from the weight ratios.
            int[] TestBuckets = new int[m_Data.ABTests.Length];
            int NumTests = 100000;

            for (int i = 0; i < NumTests; i++)
            {
                int Index = SelectRandomTestIndex();
                // This throws if a selection returns -1.
                TestBuckets[Index]++;
            }
            
            float TotalWeight = 0;
            for (int i = 0; i < m_Data.ABTests.Length; i++)
            {
                TotalWeight += m_Data.ABTests[i].Weight;
            }

            float[] Expected = new float[m_Data.ABTests.Length];
            float[] Actual = new float[m_Data.ABTests.Length];
            float[] Error = new float[m_Data.ABTests.Length];
            float BiggestError = 0;
            for (int i = 0; i < m_Data.ABTests.Length; i++)
            {
                // Expected share is weight over total. Weights 1 and 3 give 0.25 and 0.75.
                Expected[i] = m_Data.ABTests[i].Weight / TotalWeight;
                Actual[i] = (float)TestBuckets[i] / (float)NumTests;
                Error[i] = Mathf.Abs(Expected[i] - Actual[i]);
                BiggestError = Mathf.Max(BiggestError, Error[i]);
            }

            StringBuilder Builder = new StringBuilder();
            Builder.AppendFormat("Test Random A/B selection for Promo {0} With {1} samples. Biggest Error: {2}", Name, NumTests, BiggestError);
            Builder.Append("\n Error: ");
            for (int i = 0; i < Error.Length; i++)
            {
                Builder.Append(Error[i] + ", ");
            }
            Builder.Append("\n Expected Ratio: ");
            for (int i = 0; i < Expected.Length; i++)
            {
                Builder.Append(Expected[i] + ", ");
            }
            Builder.Append("\n Actual Ratio: ");
            for (int i = 0; i < Actual.Length; i++)
            {
                Builder.Append(Actual[i] + ", ");
            }
            Debug.Log(Builder.ToString());
        }

        public void ApplyDiscounts(int lABTestIndex)
        {
            if (State != eState.Ready)
            {
                MoonBug.LogError("Unexpected state for sale when trying to apply discounts. Expected 'Ready' but instead it was:" + State, Application.isEditor);
                return;
            }

            // -1 or an out-of-range index means no previous group, so a new one is drawn and the
            // start metric is logged. A valid index resumes a group without logging.
            if (lABTestIndex == -1 || m_Data.ABTests.Length <= lABTestIndex)
            {
                ABTestIndex = SelectRandomTestIndex();
                ABTestData ActiveABTest = m_Data.ABTests[ABTestIndex];
                
                //Log the Started A/B test group
                LogABTestStartedMetric();
            }
            else
            {
                ABTestIndex = lABTestIndex;
                //NOTE - currently this only handles one schema for the AB tests.  Can be extended if need be
            }
            ABTestData ABTestData = m_Data.ABTests[ABTestIndex];

            // m_StoreItemDictionary was set when the state became Ready, which the check above
            // guarantees.
            DefaultSaleFactory Factory = new DefaultSaleFactory(m_StoreItemDictionary);
            m_ActiveSale = Factory.Create(this, ABTestData.Data);

            m_ActiveSale.ApplyDiscounts();

            // This is set only after discounts apply, so RemoveDiscounts is allowed only once
            // application has finished.
            State = eState.Activated;            
        }

        public void RemoveDiscounts()
        {
            if (State != eState.Activated)
            {
                MoonBug.LogError("Unexpected state for sale when trying to apply discounts. Expected 'Activated' but instead it was:" + State, Application.isEditor);
                return;
            }
            // SaleBase clears its views on removal, so the next ApplyDiscounts must build a new
            // sale through the factory.
            m_ActiveSale.RemoveDiscounts();
            State = eState.Ready;
        }

        /// <summary>
        /// Matches on the discount item's id, not the original's. It returns null when no sale
        /// exists or nothing matches.
        /// </summary>
        public DiscountView FindDiscountViewForDiscountItem(int lItemId)
        {
            if (m_ActiveSale != null)
            {
                foreach (KeyValuePair<int, DiscountView> pair in m_ActiveSale.AllDiscountViews)
                {
                    DiscountView DiscountView = pair.Value;
                    if (DiscountView.DiscountItem.ItemId == lItemId)
                    {
                        return DiscountView;
                    }
                }
            }

            return null;
        }

        public enum eState
        {
            WaitingForStoreData,    //Waiting for store item data to be downloaded from the server
            Ready,                  //All store items elligible for this sale are valid and available. The sale can be activated
            Activated               //The sale is active and has applied its discounts to all its store items. When the sale is removed all its items should be put back to normal.
        }

        public eState State { get; private set; }

        //Returns the remaining time left in the sale as a timespan
        public TimeSpan GetTimeRemaining()
        {
            // This is negative once the sale has ended.
            return EndDateUTC - DateTime.UtcNow;
        }

        /// <summary>
        /// The metric value is "SaleName.GroupName". It requires ABTestIndex to be set.
        /// </summary>
        void LogABTestStartedMetric()
        {
            //NOTE - Omitting hash here as the sale can be too long
            string AbTestStarted = string.Format("{0}.{1}", Name, m_Data.ABTests[ABTestIndex].GroupName);
            Dictionary<string, string> MetricParameters = new Dictionary<string, string>
            {
                {  "Started", AbTestStarted }
            };
            MetricsManager.LogEventWithParameters("Sale AB", MetricParameters, false);
        }

        private const long kYear2000 = 1451606400000;
        private PromotionData m_Data;

        public SaleBase m_ActiveSale;
        private Dictionary<int, StoreItem> m_StoreItemDictionary;

        /// <summary>
        /// Logs two events under the same name: one for the group, and one for the group plus the
        /// discount item's name.
        /// </summary>
        void LogABTestPurchasedMetric(DiscountView lDiscountView)
        {
            //NOTE - Omitting hash here as the sale can be too long
            {
                string AbTestPurchase = string.Format("{0}.{1}", Name, m_Data.ABTests[ABTestIndex].GroupName);
                Dictionary<string, string> MetricParameters = new Dictionary<string, string>
                    {
                        {"Purchase", AbTestPurchase }
                    };
                MetricsManager.LogEventWithParameters("Sale AB", MetricParameters, false);
            }

            //NOTE - Omitting hash here as the sale can be too long
            {
                string AltTestPurchaseEvent = string.Format("{0}.{1}.{2}", Name, m_Data.ABTests[ABTestIndex].GroupName, lDiscountView.DiscountItem.Name);
                Dictionary<string, string> MetricParameters = new Dictionary<string, string>
                {
                    {"PurchaseItem", AltTestPurchaseEvent }
                };
                MetricsManager.LogEventWithParameters("Sale AB", MetricParameters, false);
            }
        }


        /// <summary>
        /// The sale is notified before analytics. m_ActiveSale must be non-null here.
        /// </summary>
        public void OnStoreItemPurchased(DiscountView lDiscountView)
        {
            m_ActiveSale.OnStoreItemPurchased(lDiscountView);

            //log the purchase for analytics.,
            Dictionary<string, string> MetricParameters = new Dictionary<string, string>
            {
                {"Sale", Name},
                {"Sale_DiscountedItem", lDiscountView.DiscountItem.Name},
                {"Sale_OriginalItem", lDiscountView.OriginalItem.Name}
            };
            MetricsManager.LogEventWithParameters("Purchase", MetricParameters, false);

            //Log the AB test result
            LogABTestPurchasedMetric(lDiscountView);
        }

    }

}

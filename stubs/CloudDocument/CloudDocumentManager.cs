// Stands in for the cloud document service: downloads and uploads a user's document, kept in a file under the data folder.
using System;
using System.Collections.Generic;

namespace EvneDor.CloudDocument.CloudDocumentManager
{
    using EvneDor.CloudDocument.Core;
    using EvneDor.CloudDocument.DocumentHandler;

    public class CloudDocumentManager
    {
        public delegate void SynchronisationDataRequiresUpgradeDelegate(int pSavedVersion, Dictionary<string, object> pContent, Action<Dictionary<string, object>> pStoreUpgradedDocument);

        private readonly DocumentFileHandler m_Handler;

        public CloudDocumentManager(string pUserId)
        {
            m_Handler = new DocumentFileHandler(pUserId);
        }

        /// <summary>
        /// The stored document, or null when this user has none.
        /// </summary>
        public CloudDocument Download()
        {
            Dictionary<string, object> lData = m_Handler.Read();
            if (lData == null)
            {
                return null;
            }
            Dictionary<string, object> lContent = lData.ContainsKey("Content") ? lData["Content"] as Dictionary<string, object> : null;
            return new CloudDocument(lContent ?? new Dictionary<string, object>(), ReadLong(lData, "Timestamp"), (int)ReadLong(lData, "Version"));
        }

        /// <summary>
        /// Replaces the stored document; the server stamps it with its own time, later than the one it replaces.
        /// </summary>
        public CloudDocument Upload(CloudDocument pDocument)
        {
            long lTimestamp = FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow, false);
            CloudDocument lPrevious = Download();
            if (lPrevious != null && lTimestamp <= lPrevious.Timestamp)
            {
                lTimestamp = lPrevious.Timestamp + 1;
            }

            Dictionary<string, object> lData = new Dictionary<string, object>();
            lData["Version"] = pDocument.Version;
            lData["Timestamp"] = lTimestamp;
            lData["Content"] = pDocument.Content;
            m_Handler.Write(lData);
            return new CloudDocument(new Dictionary<string, object>(pDocument.Content), lTimestamp, pDocument.Version);
        }

        private static long ReadLong(Dictionary<string, object> pData, string pKey)
        {
            object lValue;
            if (pData.TryGetValue(pKey, out lValue) && lValue != null)
            {
                return Convert.ToInt64(lValue);
            }
            return 0;
        }
    }
}

// Stands in for the cloud document library's document: one user's synchronised key-value data.
using System.Collections.Generic;

namespace EvneDor.CloudDocument.Core
{
    public class CloudDocument
    {
        public Dictionary<string, object> Content { get; set; }

        /// <summary>
        /// Time of the save that produced this document, in milliseconds since 1970 (UTC).
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// Data structure version of the content.
        /// </summary>
        public int Version { get; set; }

        public CloudDocument(Dictionary<string, object> pContent, long pTimestamp, int pVersion)
        {
            Content = pContent;
            Timestamp = pTimestamp;
            Version = pVersion;
        }
    }
}

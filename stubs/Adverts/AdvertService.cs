// Stands in for the advert network: no advert is ever available; requests are recorded.
using System;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
    public static class AdvertService
    {
        public static readonly List<string> DisplayRequests = new List<string>();

        public static bool IsAdvertAvailable(string pPlacement)
        {
            return false;
        }

        /// <summary>
        /// Answers NOT_AVAILABLE on a later frame.
        /// </summary>
        public static void DisplayAdvert(string pPlacement, Action<AdvertDisplayResult> pCallback)
        {
            DisplayRequests.Add(pPlacement);
            ServiceLoop.Later(() =>
            {
                if (pCallback != null)
                {
                    pCallback(AdvertDisplayResult.NOT_AVAILABLE);
                }
            });
        }
    }
}

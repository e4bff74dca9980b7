// Stands in for the FuzzNet backend client's server clock (here the machine's UTC clock) and its epoch conversions in milliseconds.
using System;

namespace EvneDor
{
    public static class FuzzNetTime
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime UtcNow
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Milliseconds since 1970 UTC; pToUniversal converts a local time to UTC first.
        /// </summary>
        public static long DateTimeToEpoch(DateTime pTime, bool pToUniversal = true)
        {
            DateTime lTime = pToUniversal ? pTime.ToUniversalTime() : pTime;
            return (long)(lTime - s_Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// pUniversal false gives the local time.
        /// </summary>
        public static DateTime EpochToDateTime(long pEpoch, bool pUniversal = true)
        {
            DateTime lTime = s_Epoch.AddMilliseconds(pEpoch);
            return pUniversal ? lTime : lTime.ToLocalTime();
        }

        public static DateTime ConvertToDateTime(long pEpoch, bool pUniversal)
        {
            return EpochToDateTime(pEpoch, pUniversal);
        }
    }
}

// Stands in for the notification plugin's helpers: which day a notification at a fixed local time falls on.
using System;

namespace SoldaTo
{
    public static class NotificationUtils
    {
        /// <summary>
        /// Days from today (local) to the first pHourLocal:pMinuteLocal at or after pDateUTC (pAfter),
        /// or to the last one at or before it; negative when that day has passed.
        /// </summary>
        public static int CalculateNotificationDayOffset(bool pAfter, DateTime pDateUTC, int pHourLocal, int pMinuteLocal)
        {
            DateTime lTarget = pDateUTC.ToLocalTime();
            DateTime lSlot = lTarget.Date.AddHours(pHourLocal).AddMinutes(pMinuteLocal);
            int lDayOffset = (lTarget.Date - DateTime.Now.Date).Days;

            if (pAfter && lSlot < lTarget)
            {
                lDayOffset++;
            }
            else if (!pAfter && lSlot > lTarget)
            {
                lDayOffset--;
            }
            return lDayOffset;
        }
    }
}

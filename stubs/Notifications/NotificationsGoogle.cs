// Stands in for the notification plugin's Android platform: scheduled local notifications are kept in memory, where a run or a test reads them back.
using System.Collections.Generic;
using UnityEngine;

namespace SoldaTo
{
    public class NotificationsGoogle : INotificationPlatform
    {
        /// <summary>
        /// Local notifications scheduled and not cancelled, in the order they were scheduled.
        /// </summary>
        public static readonly List<NotificationData> ScheduledNotifications = new List<NotificationData>();

        private readonly string[] m_ProjectIds;

        public bool IsRegistered { get; private set; }

        public NotificationsGoogle(string[] pProjectIds)
        {
            m_ProjectIds = pProjectIds ?? new string[0];
        }

        public string Name
        {
            get
            {
                return "Google";
            }
        }

        /// <summary>
        /// Null: the device's default notification sound.
        /// </summary>
        public string DefaultSoundResource
        {
            get
            {
                return null;
            }
        }

        public void RegisterForNotifications(EvneDor.AuthenticatedFuzzNetter pFuzzNetter)
        {
            IsRegistered = true;
            Debug.Log("[Notifications] Registered for push notifications with " + m_ProjectIds.Length + " project id(s)");
        }

        public void UnregisterForNotifications()
        {
            IsRegistered = false;
            Debug.Log("[Notifications] Unregistered from push notifications");
        }

        public void CreateLocalNotification(NotificationData pNotification)
        {
            ScheduledNotifications.Add(pNotification);
            Debug.Log(string.Format("[Notifications] Scheduled local notification {0} in {1} min: {2}", pNotification.id, pNotification.delayMinutes, pNotification.message));
        }

        public void ClearLocalNotifications(List<NotificationData> pNotifications)
        {
            int lRemoved = 0;
            foreach (NotificationData lNotification in pNotifications)
            {
                lRemoved += ScheduledNotifications.RemoveAll(lScheduled => lScheduled.id == lNotification.id);
            }
            Debug.Log("[Notifications] Cancelled " + lRemoved + " local notification(s)");
        }
    }
}

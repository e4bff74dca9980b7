// Stands in for the notification plugin's platform interface (local and push notifications on the device).
using System.Collections.Generic;

namespace SoldaTo
{
    public interface INotificationPlatform
    {
        string Name { get; }

        string DefaultSoundResource { get; }

        void RegisterForNotifications(EvneDor.AuthenticatedFuzzNetter pFuzzNetter);

        void UnregisterForNotifications();

        void CreateLocalNotification(NotificationData pNotification);

        void ClearLocalNotifications(List<NotificationData> pNotifications);
    }
}

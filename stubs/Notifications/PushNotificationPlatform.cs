// Stands in for the push notification service's list of device platforms.
namespace EvneDor.PushNotifications
{
    public enum PushNotificationPlatform
    {
        Apple,
        Google
    }
}

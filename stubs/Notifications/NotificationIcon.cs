// Stand-in for Assets.SimpleAndroidNotifications.NotificationIcon (Simple Android Notifications): the small icon.
namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Message
    }
}

// Stand-in for Assets.SimpleAndroidNotifications.NotificationManager (Simple Android Notifications): records the
// notifications scheduled; no device shows them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public class Scheduled
        {
            public int id;
            public TimeSpan delay;
            public string title;
            public string message;
        }

        // The notifications scheduled so far, in order.
        public static readonly List<Scheduled> scheduled = new List<Scheduled>();

        // Returns the notification's id.
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            var notification = new Scheduled { id = scheduled.Count + 1, delay = delay, title = title, message = message };
            scheduled.Add(notification);
            return notification.id;
        }
    }
}

// Stand-in for the Simple Android Notifications plug-in: keeps what was scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star, Wrench }

    public class ScheduledNotification
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public NotificationIcon Icon;
    }

    public static class NotificationManager
    {
        static int nextId = 1;

        /// <summary>The notifications scheduled and not cancelled.</summary>
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        /// <summary>
        /// Only records the notification in Scheduled, whereas the plug-in shows it on the device;
        /// smallIconColor is ignored.
        /// </summary>
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            var n = new ScheduledNotification { Id = nextId++, Delay = delay, Title = title, Message = message, Icon = smallIcon };
            Scheduled.Add(n);
            return n.Id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }
}

// Stand-in for the UTNotifications local notifications plug-in: scheduled notifications are kept in a
// list and logged; the host taps one by its id, which raises OnNotificationClicked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public readonly int id;
        public readonly string title;
        public readonly string text;
        public readonly IDictionary<string, string> userData;

        public ReceivedNotification(int id, string title, string text, IDictionary<string, string> userData)
        {
            this.id = id;
            this.title = title;
            this.text = text;
            this.userData = userData;
        }
    }

    public class Manager
    {
        public static Manager Instance { get; } = new Manager();

        public readonly List<ReceivedNotification> ScheduledNotifications = new List<ReceivedNotification>();

        public event Action<ReceivedNotification> OnNotificationClicked;

        public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            return true;
        }

        public void CancelAllNotifications()
        {
            ScheduledNotifications.Clear();
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData)
        {
            ScheduledNotifications.Add(new ReceivedNotification(id, title, text, userData));
            Debug.Log(string.Format("[Notification] #{0} at {1:yyyy-MM-dd HH:mm}: {2} / {3}", id, triggerDateTime, title, text));
        }

        /// <summary>
        /// The user taps the scheduled notification id; false where none is scheduled.
        /// </summary>
        public bool Tap(int id)
        {
            var notification = ScheduledNotifications.Find(scheduled => scheduled.id == id);
            if (notification == null)
            {
                return false;
            }

            OnNotificationClicked?.Invoke(notification);
            return true;
        }
    }
}

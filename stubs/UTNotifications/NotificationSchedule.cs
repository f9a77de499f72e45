// Stand-in internals for UTNotifications (not a UTNotifications API): the list of scheduled local
// notifications that UTNotifications.Manager keeps, for the example and tests to read, and the way to
// deliver one as the device would.
using System;
using System.Collections.Generic;
using UTNotifications;

namespace Stubs.UTNotifications
{
    public sealed class ScheduledNotification
    {
        public ScheduledNotification(DateTime trigger, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData, string profile, int badgeNumber)
        {
            Trigger = trigger;
            IntervalSeconds = intervalSeconds;
            Title = title;
            Text = text;
            Id = id;
            UserData = userData;
            Profile = profile;
            BadgeNumber = badgeNumber;
        }

        /// <summary>When it fires (the first time, when repeating).</summary>
        public DateTime Trigger { get; private set; }

        /// <summary>Seconds between repeats; 0 when it fires once.</summary>
        public int IntervalSeconds { get; private set; }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public int Id { get; private set; }

        public IDictionary<string, string> UserData { get; private set; }

        public string Profile { get; private set; }

        public int BadgeNumber { get; private set; }

        public override string ToString()
        {
            return "#" + Id + " at " + Trigger.ToString("yyyy-MM-dd HH:mm:ss")
                + (IntervalSeconds > 0 ? " every " + IntervalSeconds + "s" : "") + ": " + Title + " / " + Text;
        }
    }

    public static class NotificationSchedule
    {
        private static readonly List<ScheduledNotification> _scheduled = new List<ScheduledNotification>();

        /// <summary>The scheduled notifications, soonest first.</summary>
        public static IList<ScheduledNotification> All
        {
            get
            {
                var list = new List<ScheduledNotification>(_scheduled);
                list.Sort((a, b) => a.Trigger.CompareTo(b.Trigger));
                return list.AsReadOnly();
            }
        }

        /// <summary>Schedules a notification; one with the same id is replaced, as on the device.</summary>
        internal static void Add(ScheduledNotification notification)
        {
            Remove(notification.Id);
            _scheduled.Add(notification);
            UnityEngine.Debug.Log("[UTNotifications] scheduled " + notification);
        }

        internal static void Remove(int id)
        {
            if (_scheduled.RemoveAll(n => n.Id == id) > 0)
            {
                UnityEngine.Debug.Log("[UTNotifications] cancelled #" + id);
            }
        }

        internal static void Clear()
        {
            _scheduled.Clear();
            UnityEngine.Debug.Log("[UTNotifications] cancelled all");
        }

        /// <summary>Drops the list and the manager (a fresh start).</summary>
        internal static void Reset()
        {
            _scheduled.Clear();
            Manager.ResetInstance();
        }

        /// <summary>
        /// Delivers a scheduled notification as if the player tapped it: a one-off one leaves the list
        /// and the manager raises OnNotificationClicked. Returns false when no notification has this id.
        /// </summary>
        public static bool Click(int id)
        {
            ScheduledNotification scheduled = _scheduled.Find(n => n.Id == id);
            if (scheduled == null)
            {
                return false;
            }
            if (scheduled.IntervalSeconds <= 0)
            {
                _scheduled.Remove(scheduled);
            }
            Manager.Instance.RaiseClicked(ToReceived(scheduled));
            return true;
        }

        /// <summary>
        /// Delivers every notification due at <paramref name="now"/> to a running app: one-off ones
        /// leave the list, repeating ones move to their next time; the manager raises
        /// OnNotificationsReceived with them. Returns how many were delivered.
        /// </summary>
        public static int DeliverDue(DateTime now)
        {
            var received = new List<ReceivedNotification>();
            foreach (ScheduledNotification scheduled in _scheduled.ToArray())
            {
                if (scheduled.Trigger > now)
                {
                    continue;
                }
                received.Add(ToReceived(scheduled));
                _scheduled.Remove(scheduled);
                if (scheduled.IntervalSeconds > 0)
                {
                    DateTime next = scheduled.Trigger;
                    while (next <= now)
                    {
                        next = next.AddSeconds(scheduled.IntervalSeconds);
                    }
                    _scheduled.Add(new ScheduledNotification(next, scheduled.IntervalSeconds, scheduled.Title, scheduled.Text,
                        scheduled.Id, scheduled.UserData, scheduled.Profile, scheduled.BadgeNumber));
                }
            }
            if (received.Count > 0)
            {
                Manager.Instance.RaiseReceived(received);
            }
            return received.Count;
        }

        private static ReceivedNotification ToReceived(ScheduledNotification scheduled)
        {
            return new ReceivedNotification(scheduled.Title, scheduled.Text, scheduled.Id, scheduled.UserData, scheduled.Profile, scheduled.BadgeNumber);
        }
    }
}

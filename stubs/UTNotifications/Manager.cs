// Stand-in for UTNotifications (UTNotifications.Manager, ReceivedNotification): a list of scheduled
// local notifications (schedule, cancel, cancel all), kept in memory; the push provider answers
// Initialize with a registration id (a token made from the device id) on the next frame. While the app runs (not paused), notifications that fall due are
// delivered at the end of the frame through OnNotificationsReceived. Stubs.UTNotifications.NotificationSchedule
// lists them and can deliver one as if the player had tapped it.
using System;
using System.Collections.Generic;
using Stubs.UTNotifications;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            this.title = title;
            this.text = text;
            this.id = id;
            this.userData = userData;
            this.notificationProfile = notificationProfile;
            this.badgeNumber = badgeNumber;
        }

        public readonly string title;
        public readonly string text;
        public readonly int id;
        public readonly IDictionary<string, string> userData;
        public readonly string notificationProfile;
        public readonly int badgeNumber;
    }

    public class Manager
    {
        private static Manager _instance;
        private static bool _deliveringDue;

        protected Manager()
        {
        }

        public static Manager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Manager();
                }
                return _instance;
            }
        }

        public bool Initialized { get; private set; }

        public event Action OnInitialized;

        public event Action<ReceivedNotification> OnNotificationClicked;

        public event Action<IList<ReceivedNotification>> OnNotificationsReceived;

        /// <summary>(provider name, registration id): raised on the frame after Initialize.</summary>
        public event Action<string, string> OnSendRegistrationId;

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Initialized = true;
            if (!_deliveringDue)
            {
                _deliveringDue = true;
                Stubs.Engine.Engine.FrameEnded += () =>
                {
                    if (_instance != null && _instance.Initialized)
                    {
                        NotificationSchedule.DeliverDue(DateTime.Now);
                    }
                };
            }
            UnityEngine.Debug.Log("[UTNotifications] initialized");
            if (OnInitialized != null)
            {
                OnInitialized();
            }
            Stubs.Engine.FrameQueue.Post(() =>
            {
                string token = "push-" + UnityEngine.SystemInfo.deviceUniqueIdentifier;
                UnityEngine.Debug.Log("[UTNotifications] push registration id " + token);
                if (OnSendRegistrationId != null)
                {
                    OnSendRegistrationId("FCM", token);
                }
            });
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            ScheduleNotification(DateTime.Now.AddSeconds(triggerInSeconds), title, text, id, userData, notificationProfile, badgeNumber);
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            NotificationSchedule.Add(new ScheduledNotification(triggerDateTime, 0, title, text, id, userData, notificationProfile, badgeNumber));
        }

        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            ScheduleNotificationRepeating(DateTime.Now.AddSeconds(firstTriggerInSeconds), intervalSeconds, title, text, id, userData, notificationProfile, badgeNumber);
        }

        public void ScheduleNotificationRepeating(DateTime firstTriggerDateTime, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            NotificationSchedule.Add(new ScheduledNotification(firstTriggerDateTime, intervalSeconds, title, text, id, userData, notificationProfile, badgeNumber));
        }

        public void CancelNotification(int id)
        {
            NotificationSchedule.Remove(id);
        }

        public void CancelAllNotifications()
        {
            NotificationSchedule.Clear();
        }

        /// <summary>Drops the manager and its event handlers (a fresh start).</summary>
        internal static void ResetInstance()
        {
            _instance = null;
        }

        /// <summary>Raises OnNotificationClicked (the player tapped the notification).</summary>
        internal void RaiseClicked(ReceivedNotification notification)
        {
            if (OnNotificationClicked != null)
            {
                OnNotificationClicked(notification);
            }
        }

        /// <summary>Raises OnNotificationsReceived (notifications that arrived while the app ran).</summary>
        internal void RaiseReceived(IList<ReceivedNotification> notifications)
        {
            if (OnNotificationsReceived != null)
            {
                OnNotificationsReceived(notifications);
            }
        }
    }
}

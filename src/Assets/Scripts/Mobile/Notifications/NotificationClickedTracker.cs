/*
 * Sends a clicked notification's tracking ID to Firebase once, then drops the click registration
 * and destroys this component. Clicks on presets without a tracking ID are ignored and keep the
 * registration active.
 */
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Notifications;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [RequireComponent(typeof(NotificationsManager))]
    public class NotificationClickedTracker : MonoBehaviour
    {
        private void Start()
        {
            NotificationsManager.RegisterOnClickedNotificationWhenReady(OnNotificationClicked);
        }

        private void OnNotificationClicked(LocalNotificationPreset notificationPreset)
        {
            if (string.IsNullOrEmpty(notificationPreset.TrackingID))
            {
                return;
            }

            FirebaseManager.LogNotificationClicked(notificationPreset.TrackingID);
            NotificationsManager.UnRegisterOnClickedNotificationWhenReady();
            Destroy(this);
        }
    }
}

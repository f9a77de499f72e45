using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace DorlaVia.Notifications
{
	[CreateAssetMenu (fileName = "NotificationPreset", menuName = "DorlaVia/Notifications/Notification Preset")]
	public class LocalNotificationPreset : ScriptableObject
	{
		public LocalizedString TitleTerm;
		public LocalizedString TextTerm;

		/// <summary>
		/// Used as the notification ID, so presets sharing a value replace each other's scheduled
		/// notifications. CheckIdDuplicity reports such clashes.
		/// </summary>
		public int UniqueID;
		public string TrackingID;

		public ScheduleModes ScheduleMode = ScheduleModes.OnSwitchToBackground;

		public string NotificationProfile = string.Empty;

		/// <summary>
		/// Returning null keeps this preset out of RescheduleNotifications. Subclasses return a
		/// setup to take part.
		/// </summary>
		public virtual ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
		{
			options = null;

			return null;
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.Notifications
{
	[CreateAssetMenu (fileName = "AutoNotificationPreset", menuName = "DorlaVia/Notifications/Auto Notification Preset")]
	public class LocalAutoNotificationPreset : LocalNotificationPreset
	{
		public ScheduleSetup ScheduleSetup = new ScheduleSetup(60);

		/// <summary>
		/// Always hands back its own setup with no options, so it is scheduled on every reschedule
		/// in its mode.
		/// </summary>
		public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
		{
			options = null;

			return ScheduleSetup;
		}
	}
}

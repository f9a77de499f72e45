using System;
using UnityEngine;

namespace DorlaVia.Notifications
{
	[Serializable]
	public struct ScheduleSetup
	{
		public ScheduleTypes Type;
		public int FirstTriggerInSeconds;
		public UDateTime FirstTrigger;
		public int IntervalSeconds;

		/// <summary>
		/// Fractional seconds are truncated toward zero, so 90.9 becomes 90.
		/// </summary>
		public ScheduleSetup (double firstTriggerInSeconds) : this ((int)firstTriggerInSeconds) { }

		public ScheduleSetup (float firstTriggerInSeconds) : this ((int) firstTriggerInSeconds) { }

		public ScheduleSetup (int firstTriggerInSeconds)
		{
			// Resetting the whole struct leaves fields unused by this Type at their defaults.
			this = new ScheduleSetup ();

			FirstTriggerInSeconds = firstTriggerInSeconds;
			Type = ScheduleTypes.SingleAfterSeconds;
		}

		public ScheduleSetup (DateTime firstTrigger)
		{
			this = new ScheduleSetup ();

			FirstTrigger = firstTrigger;
			Type = ScheduleTypes.SingleByDateTime;
		}

		public ScheduleSetup (int firstTriggerInSeconds, int intervalSeconds)
		{
			this = new ScheduleSetup ();

			FirstTriggerInSeconds = firstTriggerInSeconds;
			IntervalSeconds = intervalSeconds;
			Type = ScheduleTypes.RepeatingAfterSeconds;
		}

		public ScheduleSetup (DateTime firstTrigger, int intervalSeconds)
		{
			this = new ScheduleSetup ();

			FirstTrigger = firstTrigger;
			IntervalSeconds = intervalSeconds;
			Type = ScheduleTypes.RepeatingByDateTime;
		}

		/// <summary>
		/// Date-based types measure from DateTime.Now, so a trigger in the past prints negative
		/// parts. For example, 90061 seconds prints "1d, 1h, 1m, 1s", and -90 prints "0d, 0h, -1m,
		/// -30s".
		/// </summary>
		public string PrintSchedule ()
		{
			int days = 0;
			int hours = 0;
			int minuts = 0;
			int seconds = 0;

			const int secondsInDay = 24 * 60 * 60;
			const int secondsInHour = 60 * 60;
			const int secondsInMinute = 60;

			int totalSeconds = 0;

			switch (Type)
			{
				case ScheduleTypes.SingleAfterSeconds:
				case ScheduleTypes.RepeatingAfterSeconds:
					totalSeconds = FirstTriggerInSeconds;

					break;
				case ScheduleTypes.SingleByDateTime:
				case ScheduleTypes.RepeatingByDateTime:
					totalSeconds = (int) FirstTrigger.dateTime.Subtract (DateTime.Now).TotalSeconds;

					break;

				default:
					throw new ArgumentOutOfRangeException ();
			}

			days = (totalSeconds / secondsInDay);
			totalSeconds = totalSeconds % secondsInDay;

			hours = (totalSeconds / secondsInHour);
			totalSeconds = totalSeconds % secondsInHour;

			minuts = (totalSeconds / secondsInMinute);
			seconds = totalSeconds % secondsInMinute;

			return $"trigger in {days}d, {hours}h, {minuts}m, {seconds}s";
		}
	}
}

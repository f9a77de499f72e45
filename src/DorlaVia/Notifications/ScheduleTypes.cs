/*
 * How a notification's trigger is given: after a number of seconds or at a date and time, once or
 * repeating at an interval.
 */
namespace DorlaVia.Notifications
{
	public enum ScheduleTypes
	{
		SingleAfterSeconds,
		SingleByDateTime,
		RepeatingAfterSeconds,
		RepeatingByDateTime
	}
}

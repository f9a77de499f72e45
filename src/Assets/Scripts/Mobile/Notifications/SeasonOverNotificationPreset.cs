/*
 * Schedules a notification for the season tournament's next reset itself, with the delay measured
 * in seconds from the current UTC time.
 */
using DorlaVia.Notifications;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [CreateAssetMenu(fileName = "SeasonOverNotificationPreset", menuName = "DorlaVia/Notifications/Season Over Preset")]
    public class SeasonOverNotificationPreset : LocalNotificationPreset
    {
        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {
            ScheduleSetup? schedule = null;
            DateTime? seasonEnding = Playfab.Leaderboards.Instance?.SeasonTournament?.NextReset;

            // The null-conditional reads above leave seasonEnding null when the leaderboards
            // instance or its tournament is absent.
            if (seasonEnding.HasValue && seasonEnding.Value > DateTime.UtcNow)
            {
                // A reset already in the past gives no schedule.
                schedule = new ScheduleSetup((seasonEnding.Value - DateTime.UtcNow).TotalSeconds);
            }

            options = null;
            return schedule;
        }
    }
}

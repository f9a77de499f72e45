/*
 * Schedules a notification one day before the season tournament's next reset, as read from the
 * leaderboards singleton. A missing leaderboard, tournament or reset time gives null, and so does
 * less than a day remaining.
 */
using DorlaVia.Notifications;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [CreateAssetMenu(fileName = "SeasonEndingNotificationPreset", menuName = "DorlaVia/Notifications/Season Ending Preset")]
    public class SeasonEndingNotificationPreset : LocalNotificationPreset
    {
        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {
            ScheduleSetup? schedule = null;
            DateTime? seasonEnding = Playfab.Leaderboards.Instance?.SeasonTournament?.NextReset;

            if (seasonEnding.HasValue)
            {
                // For example, a reset three days away gives an opening time two days away, so the
                // delay is 172800 seconds.
                DateTime openingTime = seasonEnding.Value.AddDays(-1);

                if (DateTime.UtcNow < openingTime)
                {
                    schedule = new ScheduleSetup((openingTime - DateTime.UtcNow).TotalSeconds);
                }
            }

            options = null;
            return schedule;
        }
    }
}

/*
 * Schedules the daily reward notification for one day after the recorded moment the daily reward
 * was opened. This happens only while the notification setting is on and the daily timer is
 * running. The opened moment is kept as ticks in application data, and each write through the
 * property saves the data store at once.
 */
using DorlaVia.Notifications;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [CreateAssetMenu(fileName = "DailyRewardNotificationPreset", menuName = "DorlaVia/Notifications/Daily Reward Preset")]
    public class DailyRewardNotificationPreset : LocalNotificationPreset
    {
        public static long DailyRewardOpenedTicks
        {
            get { return Data.GlobalData.ApplicationData.DailyRewardOpenedTicks; }
            set
            {
                Data.GlobalData.ApplicationData.DailyRewardOpenedTicks = value;
                Data.GlobalData.ApplicationDS.Save();
            }
        }

        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {
            ScheduleSetup? schedule = null;
            if (Data.GlobalData.ApplicationData.DailyRewNotifEnabled)
            {
                TimerController controller = Core.Game.DailyRewardsMgr.DailyTimer;
                // If the setting is off or the timer is in any other state, null is returned and
                // nothing is scheduled.
                if (controller.State == TimerController.TimerState.Running)
                {
                    // not opened but started
                    if (DailyRewardOpenedTicks == 0) 
                    {
                        // Zero means no opening moment was stored yet, so the current tick count
                        // is recorded as the start.
                        DailyRewardOpenedTicks = Singleton<TimerManager>.Instance.tm.GetCurrentTicks();
                        Data.GlobalData.ApplicationDS.Save();
                    }

                    // The delay is opened ticks plus one day minus now. For example, an open six
                    // hours ago gives 18 hours, which is 64800 seconds.
                    schedule = new ScheduleSetup(
                        TimeSpan.FromTicks(DailyRewardOpenedTicks + TimeSpan.TicksPerDay -
                        Singleton<TimerManager>.Instance.tm.GetCurrentTicks()).TotalSeconds);
                    
                }
            }

            options = null;
            return schedule;
        }
    }
}

/*
 * Schedules a notification for the moment the named chest timer expires, using the timer manager's
 * remaining duration for that running timer. If notifications are off, the ID is empty, or no
 * timer with that ID is running, null is returned.
 */
using DorlaVia.Notifications;
using DorlaVia.Timer;
using DorlaVia.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [CreateAssetMenu(fileName = "OpenedChestNotificationPreset", menuName = "DorlaVia/Notifications/Opened Chest Preset")]
    public class OpenedChestNotificationPreset : LocalNotificationPreset
    {
        /// <summary>
        /// Names the timer whose expiry this notification follows. An empty value turns the preset
        /// off.
        /// </summary>
        public string ChestOpeningTimerID;

        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {
            options = null;
            if (Data.GlobalData.ApplicationData.ChestOpeningNotifEnabled && 
                !String.IsNullOrEmpty(ChestOpeningTimerID))
            {
                TimerInfoSO chestTimer = Singleton<TimerManager>.Instance.tm.GetRunningTimerInfo(ChestOpeningTimerID);

                if (chestTimer != null)
                {
                    return new ScheduleSetup(Singleton<TimerManager>.Instance.tm.GetTimerExpirationDuration(chestTimer));
                }
            }
            return null;
        }
    }
}

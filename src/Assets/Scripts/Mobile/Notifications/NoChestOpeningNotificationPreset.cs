/*
 * Asks for a notification a fixed delay later when all three conditions hold: chest notifications
 * are enabled, no chest is opening, and at least one slot is occupied. Otherwise it returns null.
 */
using DorlaVia.Notifications;
using DorlaVia.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [CreateAssetMenu(fileName = "NoChestOpeningNotificationPreset", menuName = "DorlaVia/Notifications/No Chest Opening Preset")]
    public class NoChestOpeningNotificationPreset : LocalNotificationPreset
    {
        /// <summary>
        /// Seconds passed directly to the schedule. It defaults to 30 and can be changed per asset.
        /// </summary>
        public int NotificationDelayInSeconds = 30;

        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {
            options = null;
            if (Data.GlobalData.ApplicationData.ChestOpeningNotifEnabled && 
                !Data.GlobalData.TruhlyData.IsAnyChestOpening() &&
                Data.GlobalData.TruhlyData.GetIndexOfFirstOccupiedSlot() != -1)
            {
                return new ScheduleSetup(NotificationDelayInSeconds);
            }
            return null;
        }
    }
}

/*
 * Binds the notification toggle to the daily-reward notification flag in application data: the
 * toggle reads the flag and writes it back on change.
 */
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Data.GlobalData;

namespace Assets.Scripts.Mobile
{
  public class DailyRewardNotificationToggle : NotificationToggle
  {
    protected override bool GetToggleState()
    {
      return ApplicationData.DailyRewNotifEnabled;
    }

    protected override void SetToggleState(bool state)
    {
      ApplicationData.DailyRewNotifEnabled = state;
      // Set the though the datastore so it gets saved to disk
      ApplicationDS.Save();
    }
  }
}

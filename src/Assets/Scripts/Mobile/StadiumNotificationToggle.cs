/*
 * Binds a NotificationToggle to the stadium-notification flag in the application data, and saves
 * that data each time the toggle changes.
 */
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;

namespace Assets.Scripts.Mobile
{
	public class StadiumNotificationToggle : NotificationToggle {

		protected override bool GetToggleState ()
		{
			return GlobalData.ApplicationData.StadiumNotifEnabled;
		}

		protected override void SetToggleState (bool state)
		{
			GlobalData.ApplicationData.StadiumNotifEnabled = state;
			// Saving right after each change keeps the stored flag in step with the toggle.
			GlobalData.ApplicationDS.Save ();
		}
	}
}

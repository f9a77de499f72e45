/*
 * When a notification preset is scheduled: each time the app goes to the background (and
 * cancelled when it comes back), or once when the game starts.
 */
namespace DorlaVia.Notifications
{
	public enum ScheduleModes
	{
		OnSwitchToBackground,
		OnGameStart
	}
}

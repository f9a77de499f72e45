using UnityEngine;
using UnityEngine.UI;
using UTNotifications;

namespace DorlaVia.Notifications.DebugOptions
{
	public class NotificationDebugOptions
	{
	}
}

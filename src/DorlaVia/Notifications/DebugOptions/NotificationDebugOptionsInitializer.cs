using UnityEngine;
using UTNotifications;

namespace DorlaVia.Notifications.DebugOptions
{
	public class NotificationDebugOptionsInitializer : MonoBehaviour
	{
	}
}

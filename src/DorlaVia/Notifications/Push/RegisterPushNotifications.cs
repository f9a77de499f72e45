using UnityEngine;

namespace DorlaVia.Notifications.Push
{
	/// <summary>
	/// Expects a component implementing IRegisterForPushNotifications on the same GameObject.
	/// </summary>
	public class RegisterPushNotifications : MonoBehaviour
	{
		private const string TAG = "RegisterPushNotifications";

		private IRegisterForPushNotifications _server;

		private void Awake ()
		{
			_server = GetComponent<IRegisterForPushNotifications> ();
		}

		private void Start ()
		{
			InitializeRegistration ();
		}

		private void InitializeRegistration ()
		{
			Debug.Log ($"[{TAG}] Initializing...");

			if (_server.IsLoggedIn)
			{
				OnServerLoggedIn ();
			}
			else
			{
				_server.SignalOnLoginSuccess.AddListener (OnServerLoggedIn);
			}
		}

		private void OnServerLoggedIn ()
		{
			Debug.Log ($"[{TAG}] ...server logged in, waiting for token id");

			// Removing the listener means a later login does not register again. It has no effect
			// when the listener was never added.
			_server.SignalOnLoginSuccess.RemoveListener (OnServerLoggedIn);

			NotificationsManager.RegisterPushNotificationsWhenReady (_server.RegisterForPushNotifications);

			_server = null;
		}
	}
}

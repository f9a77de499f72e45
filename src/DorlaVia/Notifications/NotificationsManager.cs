using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UTNotifications;
using ReceivedNotification = UTNotifications.ReceivedNotification;

namespace DorlaVia.Notifications
{
	public class NotificationsManager : Utils.Singleton<NotificationsManager>
	{
		private const string TAG = "NotificationsManager";

		public bool Enabled = true;

		public bool RegisterForPush = true;
		public LocalNotificationPreset[] NotificationPresets;

		public ReceivedNotification ClickedNotification;
		public IList<ReceivedNotification> ReceivedNotifications;

		private static string _pushToken;
		private static Action<string> _onPushTokenReceivedCallback;
		private static Action<LocalNotificationPreset> _onClickedNotificationCallback;

		/// <summary>
		/// Handlers are attached before Initialize so that events raised during initialization
		/// reach them.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			if (Enabled)
			{
				Manager notificationsManager = Manager.Instance;
				notificationsManager.OnNotificationClicked += OnNotificationClicked;
				notificationsManager.OnNotificationsReceived += OnReceivedNotifications;
				notificationsManager.OnInitialized += OnInitialized;

				if (RegisterForPush)
				{
					notificationsManager.OnSendRegistrationId += OnRegistrationIdReceived;
				}

				notificationsManager.Initialize (true, 0, false);
			}
		}

		/// <summary>
		/// Background presets are scheduled when the app is paused and cancelled on resume, so they
		/// only fire while the app is away.
		/// </summary>
		public void OnApplicationPause (bool paused)
		{
			if (paused)
			{
				RescheduleNotifications (ScheduleModes.OnSwitchToBackground);
			}
			else
			{
				CancelNotificationInMode (ScheduleModes.OnSwitchToBackground);
			}
		}

		/// <summary>
		/// Static, so it can be called before the instance exists. The token and the callback may
		/// arrive in either order, and whichever comes second makes the call. The callback is kept,
		/// so a later token calls it again.
		/// </summary>
		public static void RegisterPushNotificationsWhenReady (Action<string> onPushTokenReceived)
		{
			Debug.Log ($"[{TAG}] Register Push Notifications callback");
			_onPushTokenReceivedCallback = onPushTokenReceived;
			CheckPushRegistrationReadiness ();
		}

		/// <summary>
		/// Holds one callback, and a new registration replaces the previous one. It is cleared
		/// after it fires once for a known preset.
		/// </summary>
		public static void RegisterOnClickedNotificationWhenReady (Action<LocalNotificationPreset> onClickedNotification)
		{
			Debug.Log ($"[{TAG}] Register OnClickedNotification callback");
			_onClickedNotificationCallback = onClickedNotification;
			CheckClickedNotification ();
		}

		public static void UnRegisterOnClickedNotificationWhenReady ()
		{
			_onClickedNotificationCallback = null;
		}

		/// <summary>
		/// Returns the first preset with the ID, or null if none matches.
		/// </summary>
		public LocalNotificationPreset GetNotificationPresetByID (int uniqueID)
		{
			for (int i = 0; NotificationPresets != null && i < NotificationPresets.Length; i++)
			{
				LocalNotificationPreset notificationPreset = NotificationPresets[i];

				if (notificationPreset != null && notificationPreset.UniqueID == uniqueID)
				{
					return notificationPreset;
				}
			}

			return null;
		}

		/// <summary>
		/// Null entries and presets in other modes are skipped. Options produced by the preset are
		/// passed on to scheduling.
		/// </summary>
		public void RescheduleNotifications (ScheduleModes mode)
		{
			if (NotificationPresets != null)
			{
				Debug.LogFormat ("[NotificationsManager] Rescheduling notifications in mode {0} ...", mode.ToString ());

				for (int i = 0; i < NotificationPresets.Length; i++)
				{
					LocalNotificationPreset notificationPreset = NotificationPresets[i];

					if (notificationPreset != null)
					{
						if (notificationPreset.ScheduleMode != mode)
						{
							Debug.LogFormat ("[NotificationsManager] Notification with id {0}, title: {1} will NOT reschedule (different mode)", notificationPreset.UniqueID, notificationPreset.TitleTerm.ToString ());

							continue;
						}

						ScheduleSetup? scheduleSetup = notificationPreset.OnRescheduleRequest (out IDictionary<string, string> options);

						if (!scheduleSetup.HasValue)
						{
							Debug.LogFormat ("[NotificationsManager] Notification with id {0}, title: {1} will NOT reschedule (preset decision)", notificationPreset.UniqueID, notificationPreset.TitleTerm.ToString ());
						}
						else
						{
							Debug.LogFormat ("[NotificationsManager] Notification with id {0}, title: {1} will {2}", notificationPreset.UniqueID, notificationPreset.TitleTerm.ToString (), scheduleSetup.Value.PrintSchedule ());
						}

						if (scheduleSetup.HasValue && notificationPreset.ScheduleMode == mode)
						{
							ScheduleNotification (notificationPreset, scheduleSetup.Value, options);
						}
					}
				}
			}
		}

		/// <summary>
		/// These overloads do nothing when Manager.Instance is null. Title and text are translated
		/// when the notification is scheduled, not when it is shown.
		/// </summary>
		public void ScheduleNotification (LocalNotificationPreset preset, int triggerInSeconds, IDictionary<string, string> options = null)
		{
			if (Manager.Instance != null)
			{
				Manager.Instance.ScheduleNotification (triggerInSeconds, preset.TitleTerm.ToString (), preset.TextTerm.ToString (), preset.UniqueID, options, preset.NotificationProfile);
			}
		}

		public void ScheduleNotification (LocalNotificationPreset preset, DateTime triggerDateTime, IDictionary<string, string> options = null)
		{
			if (Manager.Instance != null)
			{
				Manager.Instance.ScheduleNotification (triggerDateTime, preset.TitleTerm.ToString (), preset.TextTerm.ToString (), preset.UniqueID, options, preset.NotificationProfile);
			}
		}

		public void ScheduleNotificationRepeating (LocalNotificationPreset preset, int triggerInSeconds, int intervalSeconds, IDictionary<string, string> options = null)
		{
			if (Manager.Instance != null)
			{
				Manager.Instance.ScheduleNotificationRepeating (triggerInSeconds, intervalSeconds, preset.TitleTerm.ToString (), preset.TextTerm.ToString (), preset.UniqueID, options, preset.NotificationProfile);
			}
		}

		public void ScheduleNotificationRepeating (LocalNotificationPreset preset, DateTime firstTriggerDateTime, int intervalSeconds, IDictionary<string, string> options = null)
		{
			if (Manager.Instance != null)
			{
				Manager.Instance.ScheduleNotificationRepeating (firstTriggerDateTime, intervalSeconds, preset.TitleTerm.ToString (), preset.TextTerm.ToString (), preset.UniqueID, options, preset.NotificationProfile);
			}
		}

		/// <summary>
		/// Uses the preset's own ScheduleSetup and bypasses OnRescheduleRequest.
		/// </summary>
		public void ScheduleNotification (LocalAutoNotificationPreset autoPreset, IDictionary<string, string> options = null)
		{
			if (Manager.Instance != null)
			{
				switch (autoPreset.ScheduleSetup.Type)
				{
					case ScheduleTypes.SingleAfterSeconds:
						ScheduleNotification (autoPreset, autoPreset.ScheduleSetup.FirstTriggerInSeconds, options);

						break;
					case ScheduleTypes.SingleByDateTime:
						ScheduleNotification (autoPreset, autoPreset.ScheduleSetup.FirstTrigger, options);

						break;
					case ScheduleTypes.RepeatingAfterSeconds:
						ScheduleNotificationRepeating (autoPreset, autoPreset.ScheduleSetup.FirstTriggerInSeconds, autoPreset.ScheduleSetup.IntervalSeconds, options);

						break;
					case ScheduleTypes.RepeatingByDateTime:
						ScheduleNotificationRepeating (autoPreset, autoPreset.ScheduleSetup.FirstTrigger, autoPreset.ScheduleSetup.IntervalSeconds, options);

						break;

					default:
						throw new ArgumentOutOfRangeException ();
				}
			}
		}

		/// <summary>
		/// A Type outside the four known cases throws, but only when Manager.Instance exists.
		/// </summary>
		public void ScheduleNotification (LocalNotificationPreset preset, ScheduleSetup scheduleSetup, IDictionary<string, string> options = null)
		{
			if (Manager.Instance != null)
			{
				switch (scheduleSetup.Type)
				{
					case ScheduleTypes.SingleAfterSeconds:
						ScheduleNotification (preset, scheduleSetup.FirstTriggerInSeconds, options);

						break;
					case ScheduleTypes.SingleByDateTime:
						ScheduleNotification (preset, scheduleSetup.FirstTrigger, options);

						break;
					case ScheduleTypes.RepeatingAfterSeconds:
						ScheduleNotificationRepeating (preset, scheduleSetup.FirstTriggerInSeconds, scheduleSetup.IntervalSeconds, options);

						break;
					case ScheduleTypes.RepeatingByDateTime:
						ScheduleNotificationRepeating (preset, scheduleSetup.FirstTrigger, scheduleSetup.IntervalSeconds, options);

						break;

					default:
						throw new ArgumentOutOfRangeException ();
				}
			}
		}

		/// <summary>
		/// Returns null when there are no presets or no issues. A duplicate report takes precedence
		/// over the empty-element message. Example: IDs A=5, B=7, C=5, D=5 give "duplicate ID 5: A,
		/// C, D".
		/// </summary>
		public string CheckIdDuplicity ()
		{
			if (NotificationPresets == null || NotificationPresets.Length == 0)
			{
				return null;
			}

			bool emptyField = false;
			StringBuilder issueList = new StringBuilder ();
			issueList.Append ("ID duplication found! This will cause notification override.");

			List<int> processed = new List<int> ();

			for (int i = 0; i < NotificationPresets.Length; i++)
			{
				LocalNotificationPreset preset = NotificationPresets[i];

				if (preset == null)
				{
					issueList.Append ("\nEmpty array element");
					emptyField = true;

					continue;
				}

				// Later members of an already reported group would otherwise be reported again as
				// a smaller group.
				if (processed.Contains (preset.UniqueID))
				{
					continue;
				}

				int duplicatesFound = 0;

				for (int j = i + 1; j < NotificationPresets.Length; j++)
				{
					LocalNotificationPreset otherPreset = NotificationPresets[j];

					if (otherPreset == null)
					{
						continue;
					}

					if (preset.UniqueID == otherPreset.UniqueID)
					{
						if (duplicatesFound == 0)
						{
							processed.Add (preset.UniqueID);
							issueList.AppendFormat ("\nduplicate ID {0}: {1}", preset.UniqueID, preset.name);
						}

						issueList.AppendFormat (", {0}", otherPreset.name);
						duplicatesFound++;
					}
				}
			}

			// The null entries found are appended to this same text.
			if (processed.Count > 0)
			{
				return issueList.ToString ();
			}

			if (emptyField)
			{
				return "Empty array element";
			}

			return null;
		}

		public void CancelNotificationInMode (ScheduleModes mode)
		{
			if (NotificationPresets == null || Manager.Instance == null)
			{
				return;
			}

			Debug.LogFormat ("[NotificationsManager] Canceling notifications in mode {0}", mode.ToString ());

			for (int i = 0; i < NotificationPresets.Length; i++)
			{
				LocalNotificationPreset notificationPreset = NotificationPresets[i];

				if (notificationPreset != null && notificationPreset.ScheduleMode == mode)
				{
					Manager.Instance.CancelNotification (notificationPreset.UniqueID);
				}
			}
		}

		/// <summary>
		/// All notifications are cleared first, including background ones still pending from
		/// earlier, before game-start presets are scheduled.
		/// </summary>
		private void OnInitialized ()
		{
			Debug.Log ($"[{TAG}] Initialized");

			Debug.Log ($"[{TAG}] Canceling all notifications");
			Manager.Instance.CancelAllNotifications ();

			RescheduleNotifications (ScheduleModes.OnGameStart);
		}

		/// <summary>
		/// Stored so that a callback registered later still receives this click.
		/// </summary>
		private void OnNotificationClicked (ReceivedNotification receivedNotification)
		{
			ClickedNotification = receivedNotification;

			Debug.LogFormat ("[NotificationsManager] Notification was Clicked. ({0}: {1})", ClickedNotification.title, ClickedNotification.text);

			CheckClickedNotification ();
		}

		private void OnReceivedNotifications (IList<ReceivedNotification> receivedNotifications)
		{
			ReceivedNotifications = receivedNotifications;
		}

		/// <summary>
		/// Kept in a static field so a callback registered afterwards still gets the token. The
		/// provider name is not used.
		/// </summary>
		private void OnRegistrationIdReceived (string providerName, string registrationId)
		{
			_pushToken = registrationId;

			CheckPushRegistrationReadiness ();
		}

		private static void CheckPushRegistrationReadiness ()
		{
			if (_onPushTokenReceivedCallback != null && _pushToken != null)
			{
				Debug.Log ($"[{TAG}] Push Notification Token ready and server is ready for registration - calling");
				_onPushTokenReceivedCallback.Invoke (_pushToken);
			}
		}

		private static void CheckClickedNotification ()
		{
			// If no preset has the clicked ID, the callback stays registered.
			if (_onClickedNotificationCallback != null && Instance != null && Instance.ClickedNotification != null)
			{
				LocalNotificationPreset preset = Instance.GetNotificationPresetByID (Instance.ClickedNotification.id);

				if (preset != null)
				{
					_onClickedNotificationCallback.Invoke (preset);
					_onClickedNotificationCallback = null;
				}
			}
		}
	}
}

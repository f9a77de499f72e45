using System;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;

namespace Assets.Scripts.Timers
{
	public class MidnightTimer : TimerController
	{
		public static readonly string MidnightTimerID = "MidnightTimer";

		public TextMeshProUGUI RemainingTimeText;

		protected override void OnEnable()
		{
			base.OnEnable();
			SetTimerID(MidnightTimerID);
			// Restarts on every enable so the countdown always targets the next UTC midnight. At
			// 18:30 UTC this gives 5.5 hours, or 19800 seconds.
			ExpireTimer();
			TimeSpan timeSpan = TimeSpan.FromHours(24.0) - DateTime.UtcNow.TimeOfDay;
			StartTimer(timeSpan.TotalSeconds);
		}

		public override void UpdateTime()
		{
			RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
		}
	}
}

using System;
using Assets.Scripts.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
	public class CoinMultiplierTimer : TimerController
	{
		public GameObject TimerDisplay;

		public GameObject Placeholder;

		public TextMeshProUGUI RemainingTimeText;

		protected override void OnEnable()
		{
			base.OnEnable();
			// Bound to the coin multiplier timer after the base class enables.
			SetTimerID(SoccerCurrency.CoinMultiplierTimerID);
		}

		protected override void OnStateChange(TimerState newState)
		{
			switch (newState)
			{
			// Every state other than Running hides the countdown and shows the placeholder.
			// TimerDisplay must be assigned; Placeholder is optional.
			case TimerState.Undefined:
			case TimerState.NotRunning:
			case TimerState.Expired:
				TimerDisplay.SetActive(value: false);
				if (Placeholder != null)
				{
					Placeholder.SetActive(value: true);
				}
				break;
			case TimerState.Running:
				TimerDisplay.SetActive(value: true);
				if (Placeholder != null)
				{
					Placeholder.SetActive(value: false);
				}
				break;
			default:
				// A new TimerState member needs a case here, or the state change throws.
				throw new ArgumentOutOfRangeException("newState");
			}
		}

		public override void UpdateTime()
		{
			RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
		}
	}
}

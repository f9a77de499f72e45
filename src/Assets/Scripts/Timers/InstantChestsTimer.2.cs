using System;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
	public class InstantChestsTimer : TimerController
	{
		public GameObject TimerDisplay;

		public GameObject Placeholder;

		public TextMeshProUGUI RemainingTimeText;

		protected override void OnEnable()
		{
			base.OnEnable();
			// Bound to the instant chests timer after the base class enables.
			SetTimerID(ChestManager.InstantChestsTimerID);
		}

		protected override void OnStateChange(TimerState newState)
		{
			switch (newState)
			{
			// Every state other than Active hides the countdown and shows the placeholder.
			// TimerDisplay must be assigned; Placeholder is optional.
			case TimerState.NotStarted:
			case TimerState.NotActive:
			case TimerState.Expired:
				TimerDisplay.SetActive(value: false);
				if (Placeholder != null)
				{
					Placeholder.SetActive(value: true);
				}
				break;
			case TimerState.Active:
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

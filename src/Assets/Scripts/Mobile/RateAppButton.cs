/*
 * Opens the app's store listing when the attached Button is clicked. The click listener is added
 * in OnEnable and removed in OnDisable, so a disabled object never reacts and re-enabling never
 * stacks a second listener.
 */
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Utils.Analytics;
using Boomlagoon.JSON;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core;
using Assets.Scripts.Utils;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Mobile
{
	[RequireComponent(typeof (Button))]
	public class RateAppButton : MonoBehaviour
	{

		private Button _button;

		private void Awake()
		{
			// RequireComponent guarantees the Button exists, and Awake runs before the first
			// OnEnable, so _button is set before a listener is added to it.
			_button = GetComponent<Button>();
		}

		private void OnEnable()
		{
			_button.onClick.AddListener(OnClick);
		}

		private void OnDisable()
		{
			_button.onClick.RemoveListener(OnClick);
		}

		private void OnClick()
		{
			Application.OpenURL("market://details?id=com.belritro.PuppetFootballFighters");	
		}
	}
}

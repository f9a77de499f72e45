/*
 * Keeps a rewarded-video button in step with whether a rewarded video is ready. It can hide an
 * object, block clicks, swap a localized term and its colour, or both block clicks and swap the
 * term. It refreshes once on enable and again on each change signal from MobileManager. On click
 * it re-checks readiness, so the button is blocked if no video is ready at that moment.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
	[RequireComponent (typeof (Button))]
	public class VideoButtonEnabler : MonoBehaviour
	{
		public enum Behaviour
		{
			Hide,
			Uninteractible,
			UninteractibleAndChangeText,
			ChangeText
		}

		public    Behaviour          WhenUnavailable;
		[Space(10)]
		public    Button             DifferentRootButton;
		[Space(10)]
		public    GameObject         DifferentRootObject;
		[Space(10)]
		public    Localize           Localize;
		public    I2ColoredTermSelector AvailableTerm;
		public    I2ColoredTermSelector UnavailableTerm;

		private   Button             _button;

		/// <summary>
		/// DifferentRootButton lets the logic drive a button on another object, and it takes
		/// priority over this object's own Button.
		/// </summary>
		private void Awake()
		{
			if(DifferentRootButton != null)
				_button = DifferentRootButton;
			else
				_button = GetComponent<Button>();
		}

		private void OnEnable()
		{
			Singleton<MobileManager>.Instance.OnVideoLoadedChangeSignal.AddListener(Refresh);
			_button.onClick.AddListener(OnBtnClicked);

			// The change signal fires only on later changes, so the current state is applied right
			// away on enable.
			Refresh(Singleton<MobileManager>.Instance.IsRewardedVideoReady);
		}

		private void OnDisable()
		{
			_button.onClick.RemoveListener(OnBtnClicked);
			// The manager may already be gone during teardown, so it is checked before
			// unsubscribing.
			if (Singleton<MobileManager>.Instance != null)
				Singleton<MobileManager>.Instance.OnVideoLoadedChangeSignal.RemoveListener(Refresh);
		}

		/// <summary>
		/// The ready argument is not read: each case queries IsRewardedVideoReady directly, so the
		/// result does not depend on the value the signal passed.
		/// </summary>
		void Refresh(bool ready)
		{

			switch(WhenUnavailable)
			{
				// If this object deactivates itself, OnDisable removes the Refresh listener, so
				// the object is not reactivated by a later signal. Using DifferentRootObject keeps
				// this component active and subscribed.
				case Behaviour.Hide:
					if(DifferentRootObject != null)
						DifferentRootObject.SetActive(Singleton<MobileManager>.Instance.IsRewardedVideoReady);
					else
						gameObject.SetActive(Singleton<MobileManager>.Instance.IsRewardedVideoReady);
					break;
				case Behaviour.Uninteractible:
					_button.interactable = Singleton<MobileManager>.Instance.IsRewardedVideoReady;
					break;
				case Behaviour.ChangeText:
					// When Localize is unassigned, the ChangeText modes do nothing to the text.
					if(Localize != null)
					{
						if(Singleton<MobileManager>.Instance.IsRewardedVideoReady)
						{
							Localize.Term = AvailableTerm.Term;
							AvailableTerm.UpdateColor(Localize.GetComponent<Text>());
						}
						else
						{
							Localize.Term = UnavailableTerm.Term;
							UnavailableTerm.UpdateColor(Localize.GetComponent<Text>());
						}
					}
					break;
				case Behaviour.UninteractibleAndChangeText:
					_button.interactable = Singleton<MobileManager>.Instance.IsRewardedVideoReady;
					if(Localize != null)
					{
						if(Singleton<MobileManager>.Instance.IsRewardedVideoReady)
						{
							Localize.Term = AvailableTerm.Term;
							AvailableTerm.UpdateColor(Localize.GetComponent<Text>());
						}
						else
						{
							Localize.Term = UnavailableTerm.Term;
							UnavailableTerm.UpdateColor(Localize.GetComponent<Text>());
						}
					}
					break;
				// Any value outside the four declared behaviours throws
				// ArgumentOutOfRangeException.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// This runs alongside whatever else handles the click and blocks the button if no video is
		/// ready when it is pressed.
		/// </summary>
		private void OnBtnClicked()
		{
			_button.interactable = Singleton<MobileManager>.Instance.IsRewardedVideoReady;
		}
	}
}

/*
 * Keeps a button's visibility, interactivity or localized label in step with whether a rewarded
 * video ad is ready. Awake picks the button to control. OnEnable subscribes to the ads manager's
 * availability signal and applies the current state at once, and each later signal re-runs
 * Refresh, which applies only the behaviour chosen in the inspector. Each click also re-checks
 * readiness and disables the button when no video is ready.
 */
using System;
using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using DorlaVia.Adverts;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;

namespace Assets.Scripts.Mobile {
    public class VideoButtonEnabler : MonoBehaviour {
        public enum Behaviour {
            Hide,
            Uninteractible,
            UninteractibleAndChangeText,
            ChangeText
        }

        /// <summary>
        /// Chosen in the inspector, and Refresh switches on it. A value outside the four cases
        /// makes Refresh throw ArgumentOutOfRangeException.
        /// </summary>
        public Behaviour WhenUnavailable;
        [Space(10)]
        public Button DifferentRootButton;
        
        [Space(10)]
        public GameObject DifferentRootObject;
        
        [Space(10)]
        public Localize Localize;
        public I2ColoredTermSelector AvailableTerm;
        public I2ColoredTermSelector UnavailableTerm;

        private Button _button;

        /// <summary>
        /// The button is chosen once here: DifferentRootButton when assigned, otherwise the Button
        /// on this object. All later interactivity changes go to it.
        /// </summary>
        void Awake() {
            if (DifferentRootButton != null) {
                _button = DifferentRootButton;
            }
            else {
                _button = GetComponent<Button>();
            }
        }
        void OnEnable() {
            Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal.AddListener(Refresh);
            _button.onClick.AddListener(OnBtnClicked);
            // Applies the current state right away instead of waiting for the next availability
            // signal.
            Refresh(Singleton<AAdsManager>.Instance.IsRewardedVideoReady);
        }
        void OnDisable() {
            _button.onClick.RemoveListener(OnBtnClicked);
            // Skips unsubscribing when the manager instance is null.
            if (Singleton<AAdsManager>.Instance != null) {
                Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal
                    .RemoveListener(Refresh);
            }
        }

        /// <summary>
        /// Each branch applies the manager's current IsRewardedVideoReady value.
        /// </summary>
        private void Refresh(bool ready) {
            switch (WhenUnavailable) {
                case Behaviour.Hide:
                    // When Hide deactivates this object itself, OnDisable unsubscribes it, so
                    // later signals cannot show it again. A separate root object keeps this
                    // component enabled and listening.
                    if (DifferentRootObject != null) {
                        DifferentRootObject.SetActive(Singleton<AAdsManager>.Instance.IsRewardedVideoReady);
                    }
                    else {
                        gameObject.SetActive(Singleton<AAdsManager>.Instance.IsRewardedVideoReady);   
                    }

                    break;
                case Behaviour.Uninteractible:
                    _button.interactable = Singleton<AAdsManager>.Instance.IsRewardedVideoReady;
                    break;
                case Behaviour.ChangeText:
                    // Without Localize the label is left unchanged. When Localize is set, both
                    // term selectors are read, so each must be assigned.
                    if (Localize != null) {
                        if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady) {
                            Localize.Term = AvailableTerm.Term;
                            AvailableTerm.UpdateColor(Localize.GetComponent<Text>());
                        }
                        else {
                            Localize.Term = UnavailableTerm.Term;
                            UnavailableTerm.UpdateColor(Localize.GetComponent<Text>());
                        }
                    }

                    break;
                case Behaviour.UninteractibleAndChangeText:
                    // Sets interactivity as in Uninteractible, then does the same term and colour
                    // swap as ChangeText.
                    _button.interactable = Singleton<AAdsManager>.Instance.IsRewardedVideoReady;
                    if (Localize != null) {
                        if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady) {
                            Localize.Term = AvailableTerm.Term;
                            AvailableTerm.UpdateColor(Localize.GetComponent<Text>());
                        }
                        else {
                            Localize.Term = UnavailableTerm.Term;
                            UnavailableTerm.UpdateColor(Localize.GetComponent<Text>());
                        }
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnBtnClicked() {
            // Sets interactivity from readiness at the moment of the click, so the button becomes
            // disabled if no video is ready then.
            _button.interactable = Singleton<AAdsManager>.Instance.IsRewardedVideoReady;
        }
    }
}

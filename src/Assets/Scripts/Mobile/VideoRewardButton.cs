/*
 * Offers a one-time currency reward for watching a rewarded video inside a view. While the view is
 * shown, it listens to the button's clicks and to the ads manager's availability and result
 * signals. A click shows a video under a location ID unique to this instance. A completed result
 * for that ID generates the reward, marks the button as rewarded and swaps the video button for
 * the currency display. The _rewarded flag persists across shows until ActivateIfReady(true)
 * resets it, and subclasses can override the click, reward and update steps.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.ConditionalReward;
using DorlaVia.Adverts;
using DorlaVia.View.Behaviour;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;

namespace Assets.Scripts.Mobile {
    public class VideoRewardButton : AViewBehaviour {
        public bool AutoActivateSelfAllowed;
        public CurrencyDisplay CurrencyDisplay;
        public Button VideoButton;
        public GameObject DisableIfNotInteractable;
        public MultiReward MultiReward;
        /// <summary>
        /// When true, the button is disabled as soon as a video is requested, which blocks a second
        /// tap while it plays.
        /// </summary>
        protected bool onClickDisable;

        /// <summary>
        /// Generated once per instance and kept across shows, so results for other location IDs are
        /// ignored. The integer Random.Range excludes its upper bound, so IDs run from
        /// "rewardBonus0" to "rewardBonus99999".
        /// </summary>
        string _rewardBonusVideoID;

        protected bool _rewardPending;
        /// <summary>
        /// Set once a completed video for this button's ID is reported. It keeps the object visible
        /// even without a ready ad, and only ActivateIfReady(true) clears it.
        /// </summary>
        protected bool _rewarded;

        protected internal override void OnShowView(BaseParentViewBehaviour parentView) {
            base.OnShowView(parentView);
            if (string.IsNullOrEmpty(_rewardBonusVideoID))
                _rewardBonusVideoID = "rewardBonus" + Random.Range(0, 100000);
            // Listeners are added here and removed in OnHideView, so show and hide calls must pair
            // up or the handlers run twice.
            VideoButton.onClick.AddListener(OnVideoClickedPure);
            Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal.AddListener(
                OnRewardedVideoAvailabilityChange);
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnRewardedVideoResult);
        }

        protected internal override void OnHideView(BaseParentViewBehaviour parentView) {
            base.OnHideView(parentView);
            VideoButton.onClick.RemoveListener(OnVideoClickedPure);
            Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal
                .RemoveListener(OnRewardedVideoAvailabilityChange);
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnRewardedVideoResult);
        }

        public virtual void ActivateIfReady(bool reset) {
            // Passing true starts a fresh reward round, while false keeps an earned reward
            // displayed.
            if (reset) _rewarded = false;
            UpdateVideoButton(true);
        }

        public void SetInteractable(bool value) {
            if (VideoButton != null) {
                VideoButton.interactable = value;
            }

            if (DisableIfNotInteractable) {
                DisableIfNotInteractable.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// True when an ad is ready or a reward was already earned. This is the same condition
        /// UpdateVideoButton uses to show the object.
        /// </summary>
        public virtual bool CanBeActivated() {
            return Singleton<AAdsManager>.Instance.IsRewardedVideoReady || _rewarded;
        }

        protected virtual bool OnVideoClicked() {
            var success = false;
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Without a ready ad, the click only plays the sound and returns false.
            if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady) {
                if (onClickDisable) SetInteractable(false);
                success = Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(_rewardBonusVideoID);
                Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
            }

            return success;
        }

        /// <summary>
        /// Returns void so that the bool-returning virtual method can be added as a button click
        /// listener.
        /// </summary>
        private void OnVideoClickedPure() {
            OnVideoClicked();
        }

        private void OnRewardedVideoAvailabilityChange(bool ready) {
            UpdateVideoButton(false);
        }

        /// <summary>
        /// The whole object is shown or hidden only on explicit activation or when
        /// AutoActivateSelfAllowed is set. Availability signals pass false, so by default they only
        /// swap the children of an already active object. Example: with no ad ready and no reward,
        /// selfActivate true hides the object and the child swap below is skipped.
        /// </summary>
        protected virtual void UpdateVideoButton(bool selfActivate = false) {
            if (selfActivate || AutoActivateSelfAllowed) {
                gameObject.SetActive(Singleton<AAdsManager>.Instance.IsRewardedVideoReady || _rewarded);
            }

            // activeSelf ignores parents, so the children are swapped even while a parent view is
            // inactive.
            if (gameObject.activeSelf) {
                if (_rewarded) {
                    if (VideoButton != null) {
                        VideoButton.gameObject.SetActive(false);
                    }

                    if (CurrencyDisplay != null) {
                        CurrencyDisplay.gameObject.SetActive(true);
                    }
                }
                else {
                    if (VideoButton != null) {
                        VideoButton.gameObject.SetActive(true);
                    }

                    if (CurrencyDisplay != null) {
                        CurrencyDisplay.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void OnRewardedVideoResult(string locationID, bool completed) {
            // Skipped videos and other location IDs are ignored. OnRewarded runs before _rewarded
            // is set, so overrides still see the pre-reward state.
            if (locationID == _rewardBonusVideoID && completed) {
                OnRewarded();

                _rewardPending = false;
                _rewarded = true;
                UpdateVideoButton(false);
            }
        }

        protected virtual void OnRewarded() {
            // With no MultiReward, a completed video only switches the button to its rewarded
            // state and grants nothing.
            if (MultiReward == null) {
                return;
            }

            List<CurrencyAmount> currencyAmounts = new List<CurrencyAmount>();
            List<Assets.Scripts.Objects.LeveledCards.CharacterCardAmount> characterAmounts =
                new List<Assets.Scripts.Objects.LeveledCards.CharacterCardAmount>();
            // Only the first generated currency amount is granted and displayed below; character
            // card amounts are not granted here.
            MultiReward.ConditionalReward.GenerateRewards(ref currencyAmounts, ref characterAmounts, true);

            if (currencyAmounts.Count > 0) {
                Currency.Instance.AddCurrency(currencyAmounts[0]);
                if (CurrencyDisplay != null) {
                    CurrencyDisplay.SetCurrency(currencyAmounts[0]);
                }
            }
        }
    }
}

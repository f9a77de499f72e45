/*
 * Shows a rewarded video on click and grants a reward when that video completes. Each instance
 * tags its requests with a random ID. It listens to MobileManager signals for video readiness and
 * completion. Three flags (_rewardPending, _rewarded and onClickDisable) decide whether the object
 * is visible and whether the video button or the reward display is shown. Subclasses can override
 * the click, reward and update steps.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Playfab;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
	public class VideoRewardButton : MonoBehaviour
	{
		public bool								AutoActivateSelfAllowed;
		public CurrencyDisplay					CurrencyDisplay;
		public Button							VideoButton;
		public GameObject						DisableIfNotInteractable; 

		public MultiReward						MultiReward;
		protected bool							onClickDisable = false;
		protected bool							_rewardPending;
		protected bool							_rewarded;

		private string							_rewardBonusVideoID;

		/// <summary>
		/// Completion events carry the ID passed to ShowRewardedVideoIfReady. Only an event whose
		/// ID equals this value rewards this instance. Random.Range with int bounds gives a value
		/// from 0 to 99999.
		/// </summary>
		private void Awake()
		{
			//uniquie reward video ID per object
			_rewardBonusVideoID = "rewardBonus" + Random.Range(0, 100000);
		}

		/// <summary>
		/// Subscriptions are added on enable and removed in OnDisable. A disabled button therefore
		/// does not receive completion events.
		/// </summary>
		protected virtual void OnEnable()
		{
			if(VideoButton != null)
				VideoButton.onClick.AddListener(OnVideoClickPure);
			Singleton<MobileManager>.Instance.OnVideoLoadedChangeSignal.AddListener(OnVideoLoaded);
			Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
		}

		protected virtual void OnDisable()
		{
			if(VideoButton != null)
				VideoButton.onClick.RemoveListener (OnVideoClickPure);
			Singleton<MobileManager>.Instance.OnVideoLoadedChangeSignal.RemoveListener(OnVideoLoaded);
			Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
		}

		/// <summary>
		/// Passing reset true clears a previous reward, so the button offers the video again. The
		/// call passes true, which forces the object's own visibility to be re-evaluated even when
		/// AutoActivateSelfAllowed is off.
		/// </summary>
		public virtual void ActivateIfReady(bool reset)
		{
			if(reset)
			{
				_rewarded = false;
			}

			UpdateVideoButton(true);
		}

		public void SetInteractable(bool value){
			if (VideoButton != null) {
				VideoButton.interactable = value;
			}
			if (DisableIfNotInteractable) {
				DisableIfNotInteractable.gameObject.SetActive (value);
			}
		}

		/// <summary>
		/// The button is also offered once a reward has been given, so the reward display can be
		/// shown.
		/// </summary>
		public virtual bool CanBeActivated()
		{
			return Singleton<MobileManager>.Instance.IsRewardedVideoReady || _rewarded;
		}

		private void OnVideoClickPure()
		{
			OnVideoClicked();
		}

		/// <summary>
		/// _rewardPending is set before the video starts. This keeps UpdateVideoButton showing the
		/// object while the video plays, even after readiness drops. The return value is true only
		/// if the manager reported that it showed the video.
		/// </summary>
		protected virtual bool OnVideoClicked()
		{
			bool ret = false;
			SoundManager.PlaySFX (SoundModel.Instance.ButtonClick, false, 0f, float.MaxValue, float.MaxValue);
			if (Singleton<MobileManager>.Instance.IsRewardedVideoReady)
			{
				if(onClickDisable)
				{
					SetInteractable(false);
				}
				_rewardPending = true;
				ret = Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(_rewardBonusVideoID);
				Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
			}
			return ret;
		}

		private void OnVideoLoaded(bool ready)
		{
			UpdateVideoButton(false);
		}

		/// <summary>
		/// Visibility is changed only when forced or when AutoActivateSelfAllowed is set. Then:
		/// rewarded and not pending shows CurrencyDisplay and hides VideoButton; any other active
		/// state shows VideoButton and hides CurrencyDisplay. For example, after a completed video
		/// _rewarded is true and _rewardPending is false, so the reward display is shown.
		/// </summary>
		protected virtual void UpdateVideoButton(bool selfActivate = false)
		{
			if(selfActivate || AutoActivateSelfAllowed)
				gameObject.SetActive(
					Singleton<MobileManager>.Instance.IsRewardedVideoReady ||
					_rewarded ||
					_rewardPending);

			if(gameObject.activeSelf)
			{
				if(_rewarded && !_rewardPending)
				{
					if(VideoButton != null)
						VideoButton.gameObject.SetActive(false);
					if(CurrencyDisplay)
						CurrencyDisplay.gameObject.SetActive (true);
				}
				else
				{
					if(VideoButton != null)
						VideoButton.gameObject.SetActive(true);
					if(CurrencyDisplay)
						CurrencyDisplay.gameObject.SetActive (false);
				}
			}
		}

		/// <summary>
		/// OnRewarded runs before the flags change, so the reward display is filled before the
		/// update switches to it. Incomplete videos and events for other IDs are ignored and leave
		/// _rewardPending set.
		/// </summary>
		private void OnVideoCompleted(string locationID, bool completed)
		{
			if (locationID == _rewardBonusVideoID && completed)
			{
				OnRewarded();
				_rewardPending = false;
				_rewarded = true;
				UpdateVideoButton(false);
			}

		}

		/// <summary>
		/// Rewards are generated from MultiReward's ConditionalReward. Only the first currency
		/// entry is added and displayed; generated cards are discarded.
		/// </summary>
		protected virtual void OnRewarded()
		{
			if(MultiReward == null) 
				return;
			
			 var rewardCurrency = new System.Collections.Generic.List<CurrencyAmount>();
			 var rewardCards = new System.Collections.Generic.List<Assets.Scripts.Objects.LeveledCards.CardAmount>();

			 MultiReward.ConditionalReward.GenerateRewards(ref rewardCurrency, ref rewardCards, true);
			 if (rewardCurrency.Count > 0)
			 {
				 Assets.Scripts.Core.Dough.Currency.Instance.AddCurrency(rewardCurrency[0]);
				 if(CurrencyDisplay)
				 	CurrencyDisplay.SetCurrency(rewardCurrency [0]);
			 }
		}
	}
}

/*
 * Runs a window that offers extra card switches, paid for with currency or by watching a rewarded
 * video. PrepareToOpenWindow reads a SwitchOfferInfo from the open context, loads the switch price
 * and shows the video option only while fewer video switches have been used than the configured
 * maximum. Every way out of the window hands the updated info back through CloseWindow. Closing
 * gives zero switches, buying gives BuyNumSwitch, and a completed video gives VideoBuyNumSwitch
 * and raises the used-video count by one. Button and ad-result listeners are added in OnEnable and
 * removed in OnDisable.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Adverts;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using DorlaVia.Server.Playfab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Windows
{
	public class SwitchOfferWindowController : WindowControllerExtended
	{
		/// <summary>
		/// Arrives as the window context and goes back out through CloseWindow: BoughtSwitches is
		/// the number granted this time, UsedVideoSwitches the running total of video rewards.
		/// </summary>
		public struct SwitchOfferInfo
		{
			public int BoughtSwitches;
			public int UsedVideoSwitches;
		}

		/// <summary>
		/// Placement id given to ShowRewardedVideoIfReady and matched in OnVideoCompleted, so ad
		/// results for other placements are ignored.
		/// </summary>
		private static string SwitchOfferVideoID = "switchOfferVideo";

		public Button VideoButton;
		public Button BuyButton;
		public Assets.Scripts.Core.Dough.View.CurrencyDisplay BuyButtonDisplay;
		public Button CloseButton;
		public GameObject ClickHereHint;
		public TextMeshProUGUI CountText;
		public TextMeshProUGUI CountVideoText;

		public int MaxFreeSwitch = 3;
		private SwitchOfferInfo _info;
		private int _priceMultiplier;
		private int _usedVideoRevive = 0;
		private CurrencyAmount _currentPrice;
		private bool _freeRevive = true;
		private bool _reviveBought = false;

		protected internal override void PrepareToOpenWindow(object context)
		{
			if (context != null)
			{
				// Unboxing cast: a context of another type throws here, and a null context skips
				// all setup, leaving _info and _currentPrice from the previous open.
				_info = (SwitchOfferInfo)context;
				_currentPrice = Currency.GetPrice(PriceNames.SwitchCardPrice);

				if(BuyButtonDisplay != null)
				{
					BuyButtonDisplay.SetCurrency(_currentPrice);
				}

				if (CountText)
				{
					CountText.text = GlobalData.ApplicationDataLoaded.BuyNumSwitch.ToString() + "x";
				}

				// For example, with MaxUsedVideoSwitch 2 and UsedVideoSwitches 2 the hint and
				// video button are hidden and only buying or closing remain.
				if (_info.UsedVideoSwitches < GlobalData.ApplicationDataLoaded.MaxUsedVideoSwitch)
				{
					if (ClickHereHint != null)
					{
						ClickHereHint.SetActive(true);
					}
					if (VideoButton)
					{
						VideoButton.gameObject.SetActive(true);
					}

					if (CountVideoText)
					{
						CountVideoText.text = GlobalData.ApplicationDataLoaded.VideoBuyNumSwitch.ToString() + "x";
					}
				}
				else
				{
					if (ClickHereHint != null)
					{
						ClickHereHint.SetActive(false);
					}
					if (VideoButton)
					{
						VideoButton.gameObject.SetActive(false);
					}
				}
			}
		}

		protected internal override void OnWindowOpened()
		{
			base.OnWindowOpened();
			FirebaseManager.LogNewScreen(DorlaVia.View.Window.WindowID.ReviveOffer.ToString(), FirebaseManager.PuppetScreenClass.Gameplay);
		}

		private void OnEnable()
		{
			BuyButton.onClick.AddListener(OnBuyClicked);
			CloseButton.onClick.AddListener(OnCloseClicked);
			VideoButton.onClick.AddListener(OnVideoClicked);

			AAdsManager.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
		}

		private void OnDisable()
		{
			// Restores the default visible state; the next PrepareToOpenWindow hides it again if
			// the video limit is reached.
			VideoButton.gameObject.SetActive(true);
			BuyButton.onClick.RemoveListener(OnBuyClicked);
			CloseButton.onClick.RemoveListener(OnCloseClicked);
			VideoButton.onClick.RemoveListener(OnVideoClicked);

			AAdsManager.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
		}

		private void OnBuyClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

			// When the player holds less of the price currency than the price, the diamonds shop
			// opens over this window, nothing is spent and this window stays open.
			if (_currentPrice.Value > Currency.Instance.GetCurrency(_currentPrice.ID))
			{
				WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
			}
			else
			{ 
				_info.BoughtSwitches = GlobalData.ApplicationDataLoaded.BuyNumSwitch;
				// The window is closed with the result before the currency is spent and the
				// purchase signal is dispatched.
				CloseWindow(_info);

				Currency.Instance.SpendCurrency(_currentPrice);
				PlayfabManager.Instance.OnSwapBought.Dispatch();
				FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.SwapOffer, "swap_offer", _currentPrice.ID, _currentPrice.Value);
			}
		}

		private void OnCloseClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

			_info.BoughtSwitches = 0;
			CloseWindow(_info);
		}

		private void OnVideoClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

			// With no video ready the click only plays the sound and the window stays open.
			if (AAdsManager.Instance.IsRewardedVideoReady)
			{
				_reviveBought = true;
				AAdsManager.Instance.ShowRewardedVideoIfReady(SwitchOfferVideoID);
			}
		}

		private void OnVideoCompleted(string locationID, bool completed)
		{
			// Only a completed view on this placement counts; skipped or failed videos leave the
			// window open with _info unchanged.
			if (locationID == SwitchOfferVideoID && completed)
			{
				FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.SwapOffer);
				PlayfabManager.Instance.LogUseVideoReward();

				_info.UsedVideoSwitches += 1;
				_info.BoughtSwitches = GlobalData.ApplicationDataLoaded.VideoBuyNumSwitch;

				CloseWindow(_info);
			}
		}
	}
}

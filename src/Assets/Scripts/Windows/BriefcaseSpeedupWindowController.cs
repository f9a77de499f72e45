/*
 * Drives the briefcase speed-up window, which has two modes chosen by the context type. A
 * ShopChestSetup gives an instant-open offer at a fixed diamond price, and any other context is
 * cast to ChestSlotSpeedupSetup and tied to the shared TimerController for that slot. In slot mode
 * the player can start unlocking, pay diamonds to skip, or watch a rewarded video that takes time
 * off the running timer. PrepareToOpenWindow sets the mode before OnWindowOpened syncs to the
 * timer state, and OnWindowClosed unbinds the timer. Spends and opens are logged to Firebase and
 * reported through PlayfabManager.
 */
namespace Assets.Scripts.Windows
{
	using System;
	using Core.Dough;
	using Core.Dough.View;
	using static Core.Game;
	using Data;
	using Extensions;
	using Objects.Chests;
	using Playfab.Data;
	using DorlaVia.Server.Playfab;
	using DorlaVia.Utils;
	using UI;
	using Utils;
	using Utils.Firebase;
	using DorlaVia.Adverts;
	using DorlaVia.Timer;
	using DorlaVia.View.Window;
	using TMPro;
	using UnityEngine.UI;
	using Tutorial;
	using UnityEngine;

	public class BriefcaseSpeedupWindowController : WindowControllerExtended
	{
		[Space(10)]
		public TextMeshProUGUI ChestTitle;
		public GameObject TimerDisplay;
		public GameObject InstantOpenText;
		public GameObject TimerAnim;
		public TextMeshProUGUI TimerText;
		public TimerController TimerController;
		public BriefcaseContentsDisplay BriefcaseContentsDisplay;
		public Button OpenButton;
		public Button SkipButton;
		public Button VideoButton;
		public Button GenerateButton;
		public TextMeshProUGUI SkipText;
		public Button CloseButton;
		public Image ChestIconDisplay;
		public CurrencyDisplay SkipPrice;
		/// <summary>
		/// Amount of remaining time, in seconds, that must pass between skip-price refreshes while
		/// the timer ticks; UpdateSkipPrice compares against it.
		/// </summary>
		public int ButtonPriceRefreshRate = 60;
		public TutorialChestController ChestController;
		private ChestSlotSpeedupSetup _chestSlotSetup;
		private ShopChestSetup _shopChestSetup;

		private bool _windowAnimating;
		private double _lastRemainingTime;
		/// <summary>
		/// True in shop mode. OnEnable also reads it to decide whether to attach timer listeners,
		/// and there it sees the value from the most recent PrepareToOpenWindow.
		/// </summary>
		private bool _bOpenedFromShop;
		/// <summary>
		/// Stops the timer listeners from being added twice and lets OnDisable remove only what was
		/// added.
		/// </summary>
		private bool _bTimerEventsRegistered;
		private Chest _shopChest;
		private int _shopChestPrice;
		private bool _bTutorialRunning;
		/// <summary>
		/// Set while a rewarded video is playing, so a timer expiry during the video does not close
		/// the window.
		/// </summary>
		private bool _showingVideo;

		/// <summary>
		/// Placement ID passed to the ads manager; OnVideoCompleted checks it so that results for
		/// other placements are ignored.
		/// </summary>
		private const string BriefcaseVideoID = "briefcase";

		private bool IsCurrentlyBeingOpened
		{
			get
			{
				// The timer's parameter holds the SlotUniqueID given to StartTimer, so a timer
				// that is running for another slot gives false here.
				return _chestSlotSetup != null && TimerController != null && TimerController.State == TimerController.TimerState.Running && _chestSlotSetup.SlotUniqueID == TimerController.TimerParam;
			}
		}

		private void OnEnable()
		{
			OpenButton.onClick.AddListener(OnOpenClicked);
			SkipButton.onClick.AddListener(OnSkipClicked);
			CloseButton.onClick.AddListener(OnCloseClicked);

			// Only slot mode listens to the timer.
			if(!_bOpenedFromShop && !_bTimerEventsRegistered)
			{
				TimerController.SignalOnTimeChange.AddListener(OnTimeChange);
				TimerController.SignalOnTimerStateChange.AddListener(OnTimerStateChange);

				_bTimerEventsRegistered = true;
			}
			
			VideoButton.onClick.AddListener(OnVideoClicked);
			Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
		}

		private void OnDisable()
		{
			OpenButton.onClick.RemoveListener(OnOpenClicked);
			SkipButton.onClick.RemoveListener(OnSkipClicked);
			CloseButton.onClick.RemoveListener(OnCloseClicked);

			if (_bTimerEventsRegistered)
			{
				TimerController.SignalOnTimeChange.RemoveListener(OnTimeChange);
				TimerController.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
				_bTimerEventsRegistered = false;
			}

			VideoButton.onClick.RemoveListener(OnVideoClicked);
			// ShowVideoButton adds the availability listener only when no video is ready, so it is
			// removed here as well. While the app quits the ads manager is gone (null).
			if (Singleton<AAdsManager>.Instance != null)
			{
				Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
				Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
			}
		}

		protected internal override void PrepareToOpenWindow(object context)
		{
			CloseButton.gameObject.SetActive(true);
			GenerateButton.gameObject.SetActive(false);
			SkipButton.gameObject.SetActive(true);
			_windowAnimating = true;
			Chest chest;

			// Any context that is not a ShopChestSetup is cast to ChestSlotSpeedupSetup, so an
			// unrelated type throws InvalidCastException.
			if (context is ShopChestSetup)
			{
				_shopChestSetup = (ShopChestSetup)context;
				_bOpenedFromShop = true;

				if (InstantOpenText != null)
				{
					InstantOpenText.SetActive(true);
				}
				if (TimerDisplay != null)
				{
					TimerDisplay.SetActive(false);
				}
				if (OpenButton != null)
				{
					OpenButton.gameObject.SetActive(false);
				}
				ShowVideoButton(false);

				chest = _shopChestSetup.Chest;
				_shopChest = chest;

				// The shop price is fixed and shown at once; UpdateTime never runs in this mode,
				// so the price does not change.
				_shopChestPrice = Convert.ToInt32(_shopChestSetup.PurchasePrice.Value);
				SkipPrice.SetCurrency(CurrencyID.Diamonds, _shopChestPrice);
			}
			else
			{
				_chestSlotSetup = (ChestSlotSpeedupSetup) context;
				_bOpenedFromShop = false;

				if (InstantOpenText != null)
				{
					InstantOpenText.SetActive(false);
				}

				if (TimerDisplay != null)
				{
					TimerDisplay.SetActive(true);
				}

				// Chest data comes from the slot's saved state through its SlotIndex, not from
				// _chestSlotSetup.Chest.
				Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
				chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

				string chestUid = "Slot" + _chestSlotSetup.SlotIndex;
				// When a slot reward exists, its UT value replaces the chest's UnlockSeconds as
				// the unlock duration; OnSkipClicked and OnOpenClicked repeat the same lookup.
				ChestSlotReward chestSlotReward = ChestManager.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(chestUid));
				int timeLeft = 0;
				if (chestSlotReward != null)
					timeLeft = chestSlotReward.UT;
				else
					timeLeft = chest.UnlockSeconds;

				// Points the shared timer at this slot's timer before its State and TimerParam are
				// read below.
				TimerController.TimerID = _chestSlotSetup.TimerID;

				bool isCurrentlyBeingOpened = _chestSlotSetup.SlotUniqueID == TimerController.TimerParam;

				// Three layouts: this slot is unlocking (live time, skip and video), another slot
				// is unlocking (static full time, skip only), or no timer is running (open button
				// and full time).
				if(TimerController.State == TimerController.TimerState.Running)
				{
					OpenButton.gameObject.SetActive(false);

					if(isCurrentlyBeingOpened)
					{
						SkipButton.gameObject.SetActive(true);
						TimerAnim.SetActive(true);
						ShowVideoButton(true);
						UpdateTime(TimerController.GetRemainingTimeInSeconds());
					}
					else
					{
						ShowVideoButton(false);
						SkipButton.gameObject.SetActive(true);
						TimerAnim.SetActive(false);
						UpdateTime(timeLeft);
					}
				}
				else
				{
					OpenButton.gameObject.SetActive(true);
					SkipButton.gameObject.SetActive(false);
					TimerAnim.SetActive(false);
					UpdateTime(timeLeft);
					ShowVideoButton(false);

					// If the chest we are unlocking is the tutorial chest, begin unlocking and 
					// go to the next state without letting the player skip.
					bool bIsTutorialChest = chest.ChestID == ChestID.Tutorial;

					// The tutorial chest starts unlocking at once through OnOpenClicked and sets
					// _bTutorialRunning, so when it expires the tutorial window closes instead of
					// this one.
					if (bIsTutorialChest && !GlobalData.HintsData.ChestTutorial3Played)
					{
						_bTutorialRunning = true;
						OnOpenClicked();
						isCurrentlyBeingOpened = true;
					}
				}
			}

			if (SkipText)
			{
				// The label shows how much time one video removes, as "- " followed by the
				// formatted VideoAdRemoveTime.
				int BriefcaseSkipTime = GlobalData.ApplicationData.VideoAdRemoveTime;
				this.SkipText.gameObject.SetActive(true);
				this.SkipText.text = "- " + DateTimeHelper.TimeToStringReduct(BriefcaseSkipTime);
			}

			BriefcaseContentsDisplay.InitializeFromConditionalReward(chest.ConditionalReward);

			if (ChestIconDisplay != null)
			{
				ChestIconDisplay.sprite = chest.ChestClosedIcon;
			}

			if (ChestTitle != null)
			{
				ChestTitle.text = chest.NameTerm.GetTranslation();
			}
		}

		protected internal override void OnWindowOpened()
		{
			base.OnWindowOpened();

			_windowAnimating = false;

			// Applies the timer's current state once the open animation has finished, since a
			// timer that already expired sends no further state-change signal.
			OnTimerStateChange(TimerController.State);

			FirebaseManager.LogNewScreen(WindowID.ChestSpeedup.ToString(), FirebaseManager.PuppetScreenClass.Menu);
		}

		private void OnTimeChange(double time)
		{
			// Ticks from timers that belong to other slots are ignored.
			if (IsCurrentlyBeingOpened)
			{
				UpdateTime(time);
			}
		}

		private void UpdateTime(double time)
		{
			TimerText.text = DateTimeHelper.TimeToStringHighest2(time);

			// Update the skip price.
			// Once the window has been operating for [n] seconds, the skip price will be updated to reflect
			// its new value periodically. These can shift by 1 diamond as the remaining time ticks down
			// 60 secs by default

			UpdateSkipPrice(time);
		}

		private void UpdateSkipPrice(double remainingTime)
		{
			// A refresh happens when the remaining time has not fallen below _lastRemainingTime
			// (delta ≤ 0) or has fallen by at least ButtonPriceRefreshRate. For example, last 3600
			// and now 3540 with a rate of 60 gives delta 60, which refreshes the price.
			double delta = _lastRemainingTime - remainingTime;
			if (delta <= 0 || delta >= ButtonPriceRefreshRate)
			{
				SkipPrice.SetCurrency(CurrencyID.Diamonds, GetPrice(remainingTime));
			}
		}

		private void OnTimerStateChange(TimerController.TimerState state)
		{
			switch (state)
			{
				case TimerController.TimerState.Undefined:
					break;

				case TimerController.TimerState.NotRunning:
					break;

				case TimerController.TimerState.Running:
					break;

				case TimerController.TimerState.Expired:

					// Timer has expired: close the window if the chest is complete and the player 
					// has not clicked skip.
					if (_showingVideo)
						return;

					// Only the expiry of this slot's own timer closes the window.
					if (_chestSlotSetup.SlotUniqueID != TimerController.TimerParam)
						break;

					// Complete the Tutorial running in the window.
					if (_bTutorialRunning)
					{
						_bTutorialRunning = false;
						Singleton<WindowManager>.Instance.CloseWindow(WindowID.TutorialMain);
					}
					else
					{
						CloseWindow();
					}
					break;

				default:
					throw new ArgumentOutOfRangeException("state");
			}
		}

		/// <summary>
		/// The price comes from one of three sources: the fixed purchase price in shop mode, the
		/// live remaining time for a slot that is unlocking, or the full unlock time for an idle
		/// slot. If the player has too few diamonds, the window closes and the diamond tab of the
		/// shop opens, and nothing is spent.
		/// </summary>
		private void OnSkipClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

			int price;
			Chest chest;
			
			if (_bOpenedFromShop)
			{
				price = _shopChestPrice;
				chest = _shopChest;
			}
			else
			{
				Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
				chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
				if (IsCurrentlyBeingOpened)
				{
					double remainingTime = TimerController.GetRemainingTimeInSeconds();
					price = GetPrice(remainingTime);
				}
				else
				{
					string chestUid = "Slot" + _chestSlotSetup.SlotIndex;
					ChestSlotReward chestSlotReward = ChestManager.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(chestUid)); 
					price = GetPrice(chestSlotReward != null ? chestSlotReward.UT : chest.UnlockSeconds);
				}
			}

			// If you don't have enough diamonds, go to the shop.
			if (price > Currency.Instance.GetCurrency(CurrencyID.Diamonds))
			{
				CloseWindow();
				WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
				return;
			}

			if (!_bOpenedFromShop)
			{
				if (_chestSlotSetup != null)
				{
					// PlayfabManager receives SlotIndex - 1; StartTimer and
					// VideoCompletedTimestamp use the same offset.
					Singleton<PlayfabManager>.Instance.SkipChest((_chestSlotSetup.SlotIndex - 1), price);
					FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ChestSpeedup, _chestSlotSetup.Chest.ID, CurrencyID.Diamonds, price);
					FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(_chestSlotSetup.Chest.ChestID));
					Singleton<PlayfabManager>.Instance.OnChestSkipped.Dispatch(_chestSlotSetup.Chest.ChestID, price);
				}
			}
			else if (_shopChestSetup != null)
			{
				FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ShopChest, _shopChestSetup.Chest.ID, CurrencyID.Diamonds, price);
				FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(_shopChestSetup.Chest.ChestID));

				Singleton<PlayfabManager>.Instance.OnShopChestBought.Dispatch(_shopChestSetup.Chest.ChestID, price);
			}

			// Diamonds are deducted locally after the server calls and logging above.
			Currency.Instance.SpendCurrencyLocal(CurrencyID.Diamonds, price);

			if (_bOpenedFromShop)
			{
				
				// This call will add an opened chest to the first slot that is empty
				Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Undefined, chest.ChestID, true, false, false,-1);

				// A shop purchase keeps the window open, hiding close and skip and showing
				// GenerateButton in their place.
				CloseButton.gameObject.SetActive(false);
				SkipButton.gameObject.SetActive(false);
				GenerateButton.gameObject.SetActive(true);
			}
			else
			{
				if (IsCurrentlyBeingOpened)
				{
					// The state listener is removed before ExpireTimer so that the Expired signal
					// does not close the window first, without the ChestSlotSpeedupResult that
					// CloseWindow passes below.
					TimerController.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
					TimerController.ExpireTimer();
					_lastRemainingTime = 0;
				}
				CloseWindow(new ChestSlotSpeedupResult(_chestSlotSetup.SlotIndex, true));
			}
		}

		/// <summary>
		/// Starts this slot's timer with the UT override or the chest's UnlockSeconds and tags it
		/// with SlotUniqueID so that IsCurrentlyBeingOpened recognises it. It then swaps the open
		/// button for skip and tells PlayfabManager the slot has started.
		/// </summary>
		private void OnOpenClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

			Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
			Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

			string chestUid = "Slot" + _chestSlotSetup.SlotIndex;
			ChestSlotReward chestSlotReward = ChestManager.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(chestUid));

			TimerController.StartTimer(chestSlotReward != null ? chestSlotReward.UT : chest.UnlockSeconds, _chestSlotSetup.SlotUniqueID);

			if(!GlobalData.HintsData.BriefcaseUnlocked)
			{
				GlobalData.HintsData.BriefcaseUnlocked = true;
				GlobalData.HintsDS.Save();
			}

			TimerAnim.SetActive(true);
			OnTimeChange(TimerController.GetRemainingTimeInSeconds());
			OpenButton.gameObject.SetActive(false);
			SkipButton.gameObject.SetActive(true);
			
			// Each new unlock starts with a fresh allowance of video time reductions, counted
			// against the limit in ShowVideoButton.
			GlobalData.ApplicationData.UsedVideoAdRemoveTime = 0;
			GlobalData.ApplicationData.Save();

			// No video reward if the chest will unlock instantly
			if (chestSlotReward != null && chestSlotReward.UT == 5)
			{
				ShowVideoButton(false);
			}
			else
			{
				ShowVideoButton(true);
			}

			Singleton<PlayfabManager>.Instance.StartTimer((_chestSlotSetup.SlotIndex - 1));
		}

		/// <summary>
		/// Hiding also drops any pending availability listener. Showing requires the video uses for
		/// this unlock to stay below the limit (the small limit for wooden chests, the big one for
		/// all others) and all tutorials to be played. If no video is loaded yet, the button stays
		/// hidden until ShowVideoButtonWhenReady retries.
		/// </summary>
		private void ShowVideoButton(bool show)
		{
			if (!VideoButton)
			{
				return;
			}

			if (!show)
			{
				Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
				VideoButton.gameObject.SetActive(false);
				return;
			}

			Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);

			bool smallVideoBoost = truhla.ChestID == ChestID.Wooden;
			int maxVideoUses = smallVideoBoost ? GlobalData.ApplicationData.MaxUsesVideoAdRemoveTimeSmall : GlobalData.ApplicationData.MaxUsesVideoAdRemoveTimeBig;

			if (GlobalData.ApplicationData.UsedVideoAdRemoveTime < maxVideoUses && GlobalData.HintsData.SoftCheckAllTutorialsPlayed)
			{

				VideoButton.gameObject.SetActive(Singleton<AAdsManager>.Instance.IsRewardedVideoReady);
				if (!Singleton<AAdsManager>.Instance.IsRewardedVideoReady)
				{
					Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal.AddListener(ShowVideoButtonWhenReady);
				}
			}
			else
			{
				VideoButton.gameObject.SetActive(false);
			}			
		}

		private void OnVideoClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			ShowVideoButton(false);

			// Set only when a video is about to play and cleared by its result, so an expiry in
			// the meantime leaves the window open to receive the reward.

			if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady)
			{
				_showingVideo = true;
				Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
				Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(BriefcaseVideoID);
			}

		}

		/// <summary>
		/// Editor context-menu entry that simulates a completed briefcase video.
		/// </summary>
		[ContextMenu("VideoCompleted")]
		private void VideoComplete()
		{
			OnVideoCompleted(BriefcaseVideoID, true);
		}

		/// <summary>
		/// Called when video availability changes; once a video has loaded, it unsubscribes itself
		/// and shows the button again if the limits still allow it.
		/// </summary>
		private void ShowVideoButtonWhenReady(bool loaded)
		{
			if (loaded)
			{
				Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
				ShowVideoButton(true);
			}
		}

		private void OnVideoCompleted(string locationID, bool completed)
		{
			if (locationID == BriefcaseVideoID)
			{
				if (completed)
				{
					_showingVideo = false;

					FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.ChestSpeedUp);
                    
					// Takes VideoAdRemoveTime seconds off the running timer, counts the use toward
					// the limit, and then checks the button again for the next video.
					TimerController.RemoveTime(GlobalData.ApplicationData.VideoAdRemoveTime);
                   
					GlobalData.ApplicationData.UsedVideoAdRemoveTime++;
					GlobalData.ApplicationData.Save();

					Singleton<PlayfabManager>.Instance.LogUseVideoReward();

					ShowVideoButton(true);

					Singleton<PlayfabManager>.Instance.VideoCompletedTimestamp((_chestSlotSetup.SlotIndex - 1));

					// If the reduction reached zero, the timer is expired now, which triggers the
					// Expired handling in OnTimerStateChange.
					if (TimerController.GetRemainingTimeInSeconds() <= 0)
						TimerController.ExpireTimer();
				}
				else
				{
					_showingVideo = false;
					OnTimerStateChange(TimerController.State);
				}
			}
		}

		/// <summary>
		/// Charges one diamond per started 600 seconds, rounded up: 3600 s costs 6, 601 s costs 2,
		/// and 0 s costs 0.
		/// </summary>
		private int GetPrice(double remainingTime)
		{
			return Mathf.CeilToInt((float) remainingTime / 600);
		}

		private void OnCloseClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			CloseWindow();
		}

		protected internal override void OnWindowClosed()
		{
			base.OnWindowClosed();

			// Unbinds the shared timer from this slot; the next slot-mode opening sets TimerID
			// again.
			TimerController.TimerID = null;
		}
	}

	/// <summary>
	/// Result passed to CloseWindow after a slot skip; SpedupIndex carries the slot's SlotIndex and
	/// SkipUsed is true when diamonds were spent.
	/// </summary>
	public class ChestSlotSpeedupResult
	{
		public bool SkipUsed;
		public int SpedupIndex = -1;

		public ChestSlotSpeedupResult(int spedupIndex, bool skipUsed = false)
		{
			this.SpedupIndex = spedupIndex;
			this.SkipUsed = skipUsed;
		}
	}

	/// <summary>
	/// Context for slot mode; the window reads SlotIndex, SlotUniqueID and TimerID, and reads Chest
	/// for logging.
	/// </summary>
	[Serializable]
	public class ChestSlotSpeedupSetup
	{
		public Chest Chest;
		public int SlotIndex;
		public string SlotUniqueID;
		public string TimerID;
		public bool bOpenedFromShop;
		public bool VideoEnabled = true;
		/// <summary>
		/// 3 * 60 * 60 = 10800 seconds, or three hours.
		/// </summary>
		public int SkipTime = 3 * 60 * 60;

		public ChestSlotSpeedupSetup(Chest chest, int slotIndex, string slotUniqueID, string timerID, bool videoEnabled)
		{
			Chest = chest;
			SlotIndex = slotIndex;
			SlotUniqueID = slotUniqueID;
			TimerID = timerID;
			VideoEnabled = videoEnabled;
		}

		public static ChestSlotSpeedupSetup GetNew(Chest chest, int slotIndex, string slotUniqueID, string timerID, bool videoEnabled = true)
		{
			return new ChestSlotSpeedupSetup(chest, slotIndex, slotUniqueID, timerID, videoEnabled);
		}
	}

	/// <summary>
	/// Context for shop mode; PurchasePrice.Value becomes the fixed diamond price.
	/// </summary>
	[Serializable]
	public class ShopChestSetup
	{
		public Chest Chest;
		public CurrencyAmount PurchasePrice;
	}
}

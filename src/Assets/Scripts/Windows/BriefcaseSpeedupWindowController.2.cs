/*
 * Drives the window for speeding up a chest, in one of two modes chosen by the context passed to
 * PrepareToOpenWindow. A ShopChestSetup context sells the chest for a fixed diamond price and
 * grants it at once. A ChestSlotSpeedupSetup context works on a slot chest: the player starts its
 * unlock timer, skips it for diamonds priced from the remaining time, or watches rewarded videos
 * that cut time off. Slot mode shares one TimerController with other slots, pointed at this slot's
 * timer through TimerID. Its handlers act only while that timer is running under this slot's
 * SlotUniqueID. The _bOpenedFromShop flag, set during preparation, decides which path the button,
 * timer and video handlers take.
 */
using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Core.Timer;
using Assets.Scripts.Data;
using Assets.Scripts.Data.SoccerCurrency;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using UnityEngine;

namespace Assets.Scripts.Windows
{
    public class BriefcaseSpeedupWindowController : PuppetBaseWindowController
    {

        [Space(10)]
        public UnityEngine.UI.Text ChestTitle;
        public GameObject TimerDisplay;
        public GameObject InstantOpenText;
        public GameObject TimerAnim;
        public UnityEngine.UI.Text TimerText;
        public TimerController TimerController;
        public BriefcaseContentsDisplay BriefcaseContentsDisplay;
        public UnityEngine.UI.Button OpenButton;
        public UnityEngine.UI.Button SkipButton;
        public UnityEngine.UI.Button VideoButton;
        public UnityEngine.UI.Button GenerateButton;
        public UnityEngine.UI.Text SkipText;
        public UnityEngine.UI.Button CloseButton;
        public UnityEngine.UI.Image ChestIconDisplay;
        public CurrencyDisplay SkipPrice;
        public TutorialChestController ChestController;

        /// <summary>
        /// Set only in slot mode; the timer, open and video handlers dereference it, so they must
        /// not run after a shop-mode preparation.
        /// </summary>
        private ChestSlotSpeedupSetup _chestSlotSetup;
        private ShopChestSetup _shopChestSetup;
        private bool _windowAnimating;

        /// <summary>
        /// Last remaining time used for the skip price. It is only ever set to 0 here, so
        /// UpdateSkipPrice sees a negative difference for any positive time and reprices on each
        /// call.
        /// </summary>
        private double _lastRemainingTime;

        private bool _bOpenedFromShop;
        /// <summary>
        /// Guards against adding the timer listeners twice and tells OnDisable whether there is
        /// anything to remove.
        /// </summary>
        private bool _bTimerEventsRegistered;

        private Chest _shopChest;
        private int _shopChestPrice;

        /// <summary>
        /// Set when the tutorial chest is auto-opened in PrepareToOpenWindow, so the next expiry
        /// runs the tutorial close path in OnTimerStateChange.
        /// </summary>
        private bool _bTutorialRunning;

        /// <summary>
        /// True while a rewarded video plays; timer expiry is ignored meanwhile and replayed by
        /// OnVideoCompleted when the video is not completed.
        /// </summary>
        private bool _showingVideo;

        /// <summary>
        /// Seconds the remaining time must drop before UpdateSkipPrice recalculates the diamond
        /// price.
        /// </summary>
        public int ButtonPriceRefreshRate = 60;

        /// <summary>
        /// True only when the shared timer is running and its TimerParam matches this slot's unique
        /// ID. The controller may be running for a different slot, in which case this window shows
        /// a static price and time.
        /// </summary>
        private bool IsCurrentlyBeingOpened
        {
            get
            {
                return _chestSlotSetup != null
                    && TimerController != null
                    && TimerController.State == TimerController.TimerState.Running
                    && _chestSlotSetup.SlotUniqueID == TimerController.TimerParam;
            }
        }

        /// <summary>
        /// Button and video listeners are added in both modes, but the timer signals only in slot
        /// mode, judged by _bOpenedFromShop at the moment this runs.
        /// </summary>
        private void OnEnable()
        {

            OpenButton.onClick.AddListener(OnOpenClicked);
            SkipButton.onClick.AddListener(OnSkipClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);

            if (!_bOpenedFromShop && !_bTimerEventsRegistered)
            {
                TimerController.SignalOnTimeChange.AddListener(OnTimeChange);
                TimerController.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
                _bTimerEventsRegistered = true;
            }

            VideoButton.onClick.AddListener(OnVideoClicked);
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);

        }

        /// <summary>
        /// Undoes OnEnable. It also drops the video-loaded listener that ShowVideoButton may have
        /// added while waiting for an ad to load.
        /// </summary>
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
            Singleton<MobileManager>.Instance.OnVideoLoadedChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
        }

        /// <summary>
        /// Tutorial step that skips the chest as if the skip button had been pressed.
        /// </summary>
        public void TutorialChestBtnWindowCallback(WindowDetail wd, object context)
        {
            OnSkipClicked();
        }

        /// <summary>
        /// Marks the chest tutorial step as played and saves the hints data before the tutorial
        /// window shows.
        /// </summary>
        public void TutorialChestBtnBeforeWindowCallback(WindowDetail wd)
        {
            GlobalData.HintsData.TutorialCompleted(new System.Collections.Generic.List<string>() { "ChestTutorial2Played" });
            GlobalData.HintsData.Save();
        }

        /// <summary>
        /// Same as TutorialChestBtnBeforeWindowCallback, for a later chest tutorial step.
        /// </summary>
        public void TutorialChestBtnBeforeWindowCallback2(WindowDetail wd)
        {
            GlobalData.HintsData.TutorialCompleted(new System.Collections.Generic.List<string>() { "ChestTutorial5Played" });
            GlobalData.HintsData.Save();
        }

        /// <summary>
        /// Skips the chest, then logs the chest2_end tutorial step and marks ChestTutorial6Played.
        /// The flag check keeps this to one log.
        /// </summary>
        public void TutorialChestBtnWindowCallback2(WindowDetail wd, object context)
        {
            OnSkipClicked();

            if (!GlobalData.HintsData.ChestTutorial6Played)
            {
                GlobalAnalytics.LogTutorialStep(TutorialStep.chest2_end.ToString(), 2);
                GlobalData.HintsData.TutorialCompleted(new System.Collections.Generic.List<string>() { "ChestTutorial6Played" });
                GlobalData.HintsData.Save();
            }
        }

        /// <summary>
        /// Sets up the UI for the mode given by the context; any object that is not a
        /// ShopChestSetup is cast to ChestSlotSpeedupSetup. The defaults shown first (close and
        /// skip on, generate off) are then adjusted per mode and timer state.
        /// </summary>
        protected internal override void PrepareToOpenWindow(object context)
        {

            CloseButton.gameObject.SetActive(true);
            GenerateButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(true);

            _windowAnimating = true;

            Chest chest;
            // Shop mode: no timer, open button or video; the skip button becomes an instant
            // purchase at the shop's price.
            if (context is ShopChestSetup)
            {
                _shopChestSetup = (ShopChestSetup) context;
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
                // The purchase price is kept as an int diamond amount, reused unchanged by
                // OnSkipClicked.
                _shopChestPrice = Convert.ToInt32(_shopChestSetup.PurchasePrice.Value);
                SkipPrice.SetCurrency(CurrencyID.Diamonds, _shopChestPrice);

            }

            else
            {
                // Slot mode: the chest comes from saved slot data, and its unlock time comes from
                // the slot reward override when one exists, otherwise from the chest.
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
                Truhla slotData = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
                chest = SoccerInstance.GetChest(slotData.ChestID, slotData.ChestSecondaryID);

                var slotStringIndex = "Slot" + _chestSlotSetup.SlotIndex;
                ChestSlotReward ChestSlotRewardData = Singleton<ChestManager>.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(slotStringIndex));
                int chestUnlockSeconds = 0;
                if (ChestSlotRewardData != null)
                {
                    chestUnlockSeconds = ChestSlotRewardData.UT;
                }
                else
                {
                    chestUnlockSeconds = chest.UnlockSeconds;
                }

                // TimerID must be set before State and TimerParam are read below, so they describe
                // this slot's timer.
                TimerController.TimerID = _chestSlotSetup.TimerID;
                bool isCurrentlyBeingOpened = _chestSlotSetup.SlotUniqueID == TimerController.TimerParam;

                // Three cases. The timer is running for this slot: show the live remaining time,
                // skip and video. It is running for another slot: show the full unlock time and
                // skip only. It is not running: show the full time and the open button.
                if (TimerController.State == TimerController.TimerState.Running)
                {
                    OpenButton.gameObject.SetActive(false);
                    if (isCurrentlyBeingOpened)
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
                        UpdateTime(chestUnlockSeconds);
                    }
                }
                else
                {
                    OpenButton.gameObject.SetActive(true);
                    SkipButton.gameObject.SetActive(false);
                    TimerAnim.SetActive(false);
                    UpdateTime(chestUnlockSeconds);
                    ShowVideoButton(false);

                    // A tutorial chest whose tutorial has not yet played starts opening at once,
                    // as if the open button had been pressed.
                    bool isTutorial = chest.ChestID == ChestID.Tutorial;
                    if (isTutorial && !GlobalData.HintsData.ChestTutorial3Played)
                    {
                        _bTutorialRunning = true;
                        OnOpenClicked();
                        isCurrentlyBeingOpened = true;

                    }
                }
            }

            // Labels the video reward with the seconds one video removes, formatted as a negative
            // time.
            if (SkipText)
            {
                int secondsDecreased = GlobalData.ApplicationData.VideoAdRemoveTime;
                SkipText.gameObject.SetActive(true);
                SkipText.text = "- " + DateTimeHelper.TimeToStringReduct(secondsDecreased);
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

        /// <summary>
        /// The tutorial controller is initialized only after the open animation ends, with this
        /// window as its host.
        /// </summary>
        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            _windowAnimating = false;
            // Replays the current timer state once the open animation ends, so a timer that
            // expired during the animation still closes the window. Only slot mode follows the
            // timer, as in OnEnable.
            if (!_bOpenedFromShop)
            {
                OnTimerStateChange(TimerController.State);
            }
            ChestController.InitializeTutorial(this);
            GlobalAnalytics.LogNewScreen(
                WindowID.BriefcaseSpeedup.ToString(),
                PuppetScreenClass.Menu
                );
        }

        /// <summary>
        /// Timer ticks arrive from the shared controller; ticks for another slot's timer are
        /// ignored.
        /// </summary>
        private void OnTimeChange(double time)
        {
            if (IsCurrentlyBeingOpened)
            {
                UpdateTime(time);
            }
        }

        /// <summary>
        /// Refreshes both the time label and the skip price from one remaining-time value.
        /// </summary>
        private void UpdateTime(double time)
        {
            TimerText.text = DateTimeHelper.TimeToStringHighest2(time);
            UpdateSkipPrice(time);
        }

        /// <summary>
        /// Reprices when the time has gone up (negative difference) or has fallen by at least
        /// ButtonPriceRefreshRate seconds. Example: _lastRemainingTime 0 and remainingTime 3600
        /// give diff -3600, so the price becomes GetPrice(3600) = 6.
        /// </summary>
        private void UpdateSkipPrice(double remainingTime)
        {
            double diff = _lastRemainingTime - remainingTime;
            if (diff < 0 || diff >= ButtonPriceRefreshRate)
            {
                SkipPrice.SetCurrency(CurrencyID.Diamonds, GetPrice(remainingTime));
            }
        }

        /// <summary>
        /// Only expiry acts. Undefined, NotRunning and Running are ignored, and any other value
        /// throws.
        /// </summary>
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
                    // A video may still cut time; OnVideoCompleted replays the state once it
                    // reports back.
                    if (_showingVideo)
                    {
                        return;
                    }
                    // The auto-opened tutorial chest closes the tutorial window as well and
                    // returns the slot index. This happens only when MatchesWon is 2 or 3; for
                    // other counts it falls through to the normal close.
                    if (_bTutorialRunning)
                    {
                        _bTutorialRunning = false;

                        if (GlobalData.StatsData.MatchesWon == 2)
                        {
                            Singleton<WindowManager>.Instance.CloseWindow(WindowID.TutorialMainWindow);
                            CloseWindow(new ChestSlotSpeedupResult(_chestSlotSetup.SlotIndex));
                            break;
                        }
                        else if (GlobalData.StatsData.MatchesWon == 3)
                        {
                            Singleton<WindowManager>.Instance.CloseWindow(WindowID.TutorialMainWindow);
                            CloseWindow(new ChestSlotSpeedupResult(_chestSlotSetup.SlotIndex));
                            break;
                        }
                    }
                    // An expiry of another slot's timer leaves the window open.
                    if (_chestSlotSetup.SlotUniqueID == TimerController.TimerParam)
                    {
                        CloseWindow();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("state");
            }

        }

        /// <summary>
        /// Works out the diamond price, sends the player to the shop if they cannot afford it,
        /// otherwise spends the diamonds and completes the chest.
        /// </summary>
        private void OnSkipClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            int price;
            Chest chest;
            // Shop mode uses the fixed price. Slot mode prices the live remaining time when this
            // slot is opening, otherwise the full unlock time. Example: 10800 s gives ceil(18.0) =
            // 18 diamonds.
            if (_bOpenedFromShop)
            {
                price = _shopChestPrice;
                chest = _shopChest;
            }
            else
            {
                Truhla slotData = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
                chest = SoccerInstance.GetChest(slotData.ChestID, slotData.ChestSecondaryID);
                if (IsCurrentlyBeingOpened)
                {
                    double remainingTime = TimerController.GetRemainingTimeInSeconds();
                    price = GetPrice(remainingTime);
                }
                else
                {
                    // The same per-slot override as the price shown in PrepareToOpenWindow.
                    ChestSlotReward ChestSlotRewardData = Singleton<ChestManager>.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID("Slot" + _chestSlotSetup.SlotIndex));
                    price = GetPrice(ChestSlotRewardData != null ? ChestSlotRewardData.UT : chest.UnlockSeconds);
                }
            }

            // Not enough diamonds: the window closes and the shop opens on the diamonds tab;
            // nothing is spent.
            if (price > Currency.Instance.GetCurrency(CurrencyID.Diamonds))
            {

                CloseWindow();
               

                FirebaseManager.LogShopScreenShow(
                    NewShopWindowController.Tab.Diamonds.ToString(), GetOpenedWindowDetail().WindowId.ToString()
                );

                GetOpenedWindowDetail().ShowShop(NewShopWindowController.Tab.Diamonds);
                return;
            }

            
            if (!_bOpenedFromShop)
            {
                if (_chestSlotSetup != null)
                {
                    // PlayFab slot calls take SlotIndex - 1, here and in the other PlayFab calls.
                    Singleton<PlayfabManager>.Instance.SkipChest(_chestSlotSetup.SlotIndex - 1, price);
                    GlobalAnalytics.LogVirtualCurrencySpend("chest_speedup",
                                                          _chestSlotSetup.Chest.ID,
                                                        "chest_speedup_from_shop",
                                                          CurrencyUtils.IDToSaveID(CurrencyID.Diamonds),
                                                          price);
                    GlobalAnalytics.LogChestInteraction(
                                "open", ChestIDUtils.ChestIDToString(_chestSlotSetup.Chest.ChestID), true, price);
                }
               
            }
            else if (_shopChestSetup != null)
            {
                GlobalAnalytics.LogVirtualCurrencySpend("chest_speedup",
                                                        _shopChestSetup.Chest.ID,
                                                       "chest_speedup",
                                                        CurrencyUtils.IDToSaveID(CurrencyID.Diamonds),
                                                        price);
                GlobalAnalytics.LogChestInteraction(
                               "open", ChestIDUtils.ChestIDToString(_shopChestSetup.Chest.ChestID), false, 0);
            }
            // Deducted locally here, after the slot-mode server skip call above.
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Diamonds, price);

            // Shop mode keeps the window open, swapping close and skip for the generate button
            // after granting the chest.
            if (_bOpenedFromShop)
            {
                Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Undefined, chest.ChestID);

                CloseButton.gameObject.SetActive(false);
                SkipButton.gameObject.SetActive(false);
                GenerateButton.gameObject.SetActive(true);
              
            }
            else
            {
                if (IsCurrentlyBeingOpened)
                {
                    // The state listener is removed before the timer is expired. Otherwise the
                    // expiry would reach OnTimerStateChange, which closes without a result, before
                    // the close below reports SkipUsed = true.
                    TimerController.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
                    TimerController.ExpireTimer();
                    _lastRemainingTime = 0;
                }

                CloseWindow(new ChestSlotSpeedupResult(_chestSlotSetup.SlotIndex, true));
            }
        }

        /// <summary>
        /// Slot mode only: starts this slot's unlock timer and switches the UI to the opening
        /// state. It is also called directly by PrepareToOpenWindow for the tutorial chest.
        /// </summary>
        private void OnOpenClicked()
        {

            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Truhla slotData = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
            Chest chest = SoccerInstance.GetChest(slotData.ChestID, slotData.ChestSecondaryID);

            var slotStringIndex = "Slot" + _chestSlotSetup.SlotIndex;
            ChestSlotReward ChestSlotRewardData = Singleton<ChestManager>.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(slotStringIndex));

            // The slot's unique ID goes in with the duration; IsCurrentlyBeingOpened later matches
            // this slot's ID against TimerParam.
            TimerController.StartTimer(ChestSlotRewardData != null ? ChestSlotRewardData.UT : chest.UnlockSeconds, _chestSlotSetup.SlotUniqueID);

            if (!GlobalData.HintsData.BriefcaseUnlocked)
            {
                GlobalData.HintsData.BriefcaseUnlocked = true;
                GlobalData.HintsDS.Save();
            }

            TimerAnim.SetActive(true);
            // Routed through OnTimeChange, which now passes the IsCurrentlyBeingOpened check
            // because the timer was just started.
            OnTimeChange(TimerController.GetRemainingTimeInSeconds());
            OpenButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(true);

            // Logs whether any video time reduction had been used, then resets the counter to 0,
            // so the video limit in ShowVideoButton restarts with each new opening.
            GlobalAnalytics.LogChestInteraction(
                "start_opening", ChestIDUtils.ChestIDToString(slotData.ChestID), GlobalData.ApplicationData.UsedVideoAdRemoveTime > 0  ? true : false, 0);

            GlobalData.ApplicationData.UsedVideoAdRemoveTime = 0;
            GlobalData.ApplicationData.Save();

            // The video button is hidden when the slot override's UT equals 5.
            if (ChestSlotRewardData != null && ChestSlotRewardData.UT == 5)
            {
                ShowVideoButton(false);
            }
            else
            {
                ShowVideoButton(true);
            }

            Singleton<PlayfabManager>.Instance.StartTimer(_chestSlotSetup.SlotIndex - 1);
        }

        /// <summary>
        /// Hiding also cancels any pending wait for a video to load. Showing requires uses left
        /// under the per-chest limit (Wooden chests use the small limit, others the big one) and
        /// all tutorials played. Shop mode calls this only with false, which never reaches
        /// _chestSlotSetup.
        /// </summary>
        private void ShowVideoButton(bool show)
        {
            if (!VideoButton)
            {
                return;
            }

            if (!show)
            {

                Singleton<MobileManager>.Instance.OnVideoLoadedChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
                VideoButton.gameObject.SetActive(false);
                return;
            }

            Truhla activeSlotData = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
            bool isCommonChest = activeSlotData.ChestID == ChestID.Wooden;
            int maxVideoUses = isCommonChest ? GlobalData.ApplicationData.MaxUsesVideoAdRemoveTimeSmall : GlobalData.ApplicationData.MaxUsesVideoAdRemoveTimeBig;
            if (GlobalData.ApplicationData.UsedVideoAdRemoveTime < maxVideoUses && GlobalData.HintsData.SoftCheckAllTutorialsPlayed)
            {
                // If no video is loaded yet the button stays hidden, and ShowVideoButtonWhenReady
                // retries once a load is reported.
                VideoButton.gameObject.SetActive(Singleton<MobileManager>.Instance.IsRewardedVideoReady);
                if (!Singleton<MobileManager>.Instance.IsRewardedVideoReady)
                {
                    Singleton<MobileManager>.Instance.OnVideoLoadedChangeSignal.AddListener(ShowVideoButtonWhenReady);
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
            // The button is hidden at once so the same video cannot be requested twice;
            // _showingVideo is set while a video plays and cleared by its result.
            ShowVideoButton(false);
            // If no video is ready, nothing plays and the button stays hidden.
            if (Singleton<MobileManager>.Instance.IsRewardedVideoReady)
            {
                _showingVideo = true;
                Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(BriefcaseVideoID);

                GlobalAnalytics.LogVideoAdClicked(
                    VideoAdWatchContext.ChestSpeedUp,
                    seasonLevel: 1,
                    store: 1,
                    chestId: _chestSlotSetup.Chest.ID,
                    context1: 1
                );
            }

        }

        /// <summary>
        /// Location ID used both to request the video and to filter completion callbacks, which may
        /// belong to other screens.
        /// </summary>
        private const string BriefcaseVideoID = "briefcase";

        /// <summary>
        /// Inspector context-menu entry that simulates a completed video, running the reward path
        /// without an ad.
        /// </summary>
        [ContextMenu("VideoCompleted")]
        private void VideoComplete()
        {
            OnVideoCompleted(BriefcaseVideoID, true);
        }


        /// <summary>
        /// Unsubscribes before calling ShowVideoButton(true), which may subscribe again if the
        /// video is still not ready.
        /// </summary>
        private void ShowVideoButtonWhenReady(bool loaded)
        {
            if (loaded)
            {
                Singleton<MobileManager>.Instance.OnVideoLoadedChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
                ShowVideoButton(true);
            }
        }

        /// <summary>
        /// A completed video removes VideoAdRemoveTime seconds and counts one use. Example: with a
        /// limit of 2, the second completion makes UsedVideoAdRemoveTime 2, and the following
        /// ShowVideoButton(true) keeps the button hidden.
        /// </summary>
        private void OnVideoCompleted(string locationID, bool completed)
        {
            if (locationID == BriefcaseVideoID && completed)
            {
                _showingVideo = false;
                GlobalAnalytics.LogVideoAdWatch(
                 VideoAdWatchContext.ChestSpeedUp,
                    seasonLevel: 1,
                     store: 1,
                    chestId: _chestSlotSetup.Chest.ID,
                    context1: 1
                );

                TimerController.RemoveTime(GlobalData.ApplicationData.VideoAdRemoveTime);
                GlobalData.ApplicationData.UsedVideoAdRemoveTime++;
                GlobalData.ApplicationData.Save();
                
                ShowVideoButton(true);
                Singleton<PlayfabManager>.Instance.VideoCompletedTimestamp(_chestSlotSetup.SlotIndex - 1);
                // Removing time can take the timer to zero or below, so it is expired here.
                if (TimerController.GetRemainingTimeInSeconds() <= 0)
                {
                    TimerController.ExpireTimer();
                }
            }
            else if (locationID == BriefcaseVideoID)
            {
                _showingVideo = false;
                OnTimerStateChange(TimerController.State);
            }
        }

        /// <summary>
        /// Maps the slot's chest kind to its speed-up analytics context; chest kinds not listed map
        /// to Undefined.
        /// </summary>
        private FirebaseManager.ActionContext GetActionContext()
        {
            Truhla slotData = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
            switch (slotData.ChestID)
            {
                case ChestID.Wooden:
                    return FirebaseManager.ActionContext.ChestWoodenSpeedUp;
                case ChestID.Silver:
                    return FirebaseManager.ActionContext.ChestSilverSpeedUp;
                case ChestID.Gold:
                    return FirebaseManager.ActionContext.ChestGoldSpeedUp;
                case ChestID.Diamond:
                    return FirebaseManager.ActionContext.ChestDiamondSpeedUp;
                default:
                    return FirebaseManager.ActionContext.Undefined;
            }
        }

        /// <summary>
        /// One diamond per started 600 seconds, rounded up: 600 s gives 1, 601 s gives 2 and 0 s
        /// gives 0.
        /// </summary>
        private int GetPrice(double remainingTime)
        {
            return Mathf.CeilToInt((float)remainingTime / 600f);
        }

        private void OnCloseClicked()
        {
           
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow();
        }

        /// <summary>
        /// Clears the TimerID assigned in PrepareToOpenWindow for slot mode.
        /// </summary>
        protected internal override void OnWindowClosed()
        {
            base.OnWindowClosed();
            TimerController.TimerID = null;
        }
    }

    /// <summary>
    /// Close result for slot mode, giving the slot index and whether the chest was finished with
    /// diamonds.
    /// </summary>
    public class ChestSlotSpeedupResult
    {
        public bool SkipUsed;
        /// <summary>
        /// Always overwritten by the constructor.
        /// </summary>
        public int SpedupIndex = -1;
        public ChestSlotSpeedupResult(int spedupIndex, bool skipUsed = false)
        {
            SpedupIndex = spedupIndex;
            SkipUsed = skipUsed;
        }
    }

    /// <summary>
    /// Context for slot mode. PrepareToOpenWindow reads SlotIndex, SlotUniqueID and TimerID, and
    /// the analytics calls read Chest.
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
        public int SkipTime = 10800;


        public ChestSlotSpeedupSetup(Chest chest, int slotIndex, string slotUniqueID, string timerID, bool videoEnabled)
        {
            Chest = chest;
            SlotIndex = slotIndex;
            SlotUniqueID = slotUniqueID;
            TimerID = timerID;
            VideoEnabled = videoEnabled;
        }

        /// <summary>
        /// Factory equivalent of the constructor.
        /// </summary>
        public static ChestSlotSpeedupSetup GetNew(Chest chest, int slotIndex, string slotUniqueID, string timerID, bool videoEnabled)
        {
            return new ChestSlotSpeedupSetup(chest, slotIndex, slotUniqueID, timerID, videoEnabled);
        }
    }

    /// <summary>
    /// Context for shop mode: the chest to grant and its price, which PrepareToOpenWindow converts
    /// to an int diamond amount.
    /// </summary>
    [Serializable]
    public class ShopChestSetup
    {
        public Chest Chest;
        public CurrencyAmount PurchasePrice;

        public ShopChestSetup()
        {
        }

    }
}

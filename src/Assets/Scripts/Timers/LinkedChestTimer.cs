/*
 * Drives one chest slot's view. It reads the slot's chest data and reward, chooses which chest
 * art, timer text and open, preview, skip or claim buttons to show, and passes clicks on to the
 * speedup and claim windows. Every redraw goes through OnTimerStateChange, which is reached from
 * the first show, the timer's state signal, the slot data's change signal and the chest-opened
 * signal. A single TimerController is tagged by TimerParam, and this slot treats a running or
 * expired timer as its own only while that param equals UniqueID. Listeners added in OnShowView
 * are removed in OnHideView, and OnTimeUpdate stays attached only while this slot's countdown is
 * live.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using Assets.Scripts.Core;
using Assets.Scripts.Objects;
using Assets.Scripts.Graphic;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.Core.Utils;

namespace Assets.Scripts.Timers
{
	public class LinkedChestTimer : ABaseViewBehaviour
    {
        [Header("Buttons")]
        public Button OpenButton;
        public Button PreviewButton;
        public Button SkipButton;
        public Button ClaimButton;

        [Header("Animation")]
        public ActiveAnimationController ActiveAnimationController;
        public ChestSlotAnimation ChestSlotAnimation;

        [Header("Chest")]
        public GameObject EmptyChestGO;
        public GameObject ChestGO;
        public Image ChestImage;
        public I2.Loc.Localize ChestName;
        public GameObject NoTimerIco;
        
        [Header("Chest Timer Setup")]
        public TimerController GroupTimer;
        public TMPro.TextMeshProUGUI TimerText;
        /// <summary>
        /// A 1-based slot number that selects the slot's data and builds the "Slot"+index key for
        /// the reward lookup and the server open, so slot 3 uses "Slot3". The Range attribute
        /// limits only the inspector, not values set at runtime.
        /// </summary>
        [Range(1, 4)]
        public int SlotIndex = 1;
        /// <summary>
        /// Compared with GroupTimer.TimerParam to decide whether the running or expired timer
        /// belongs to this slot, and passed to the speedup window.
        /// </summary>
        public string UniqueID;
        private bool shouldRemoveTimer = false;

        protected internal override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);

            // Open and preview share one handler, and both open the speedup window without the
            // skip argument.
            OpenButton.onClick.AddListener(OnOpenClicked);
            PreviewButton.onClick.AddListener(OnOpenClicked);
            SkipButton.onClick.AddListener(OnSkipClicked);
            ClaimButton.onClick.AddListener(OnClaimClicked);
            
            // Three sources trigger a redraw: a chest opened through PlayfabManager, the timer
            // changing state, and this slot's data changing.
            PlayfabManager.Instance.OnChestOpened.AddListener(OnChestOpened);
            GroupTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            GlobalData.TruhlyData.GetTruhla(SlotIndex).OnChangedSignal.AddListener(OnTruhlaDataChanged);

            // Draws the current state at once instead of waiting for one of the signals above.
            UpdateGraphic();
        }

        protected internal override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);

            // Null checks let hiding run even when referenced objects are already gone, since
            // Unity's overloaded equality treats destroyed objects as null.
            if (GroupTimer != null)
            {
                GroupTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
                // OnTimeUpdate is removed here as well, in case the view hides while this slot's
                // countdown is still attached.
                GroupTimer.SignalOnTimeChange.RemoveListener(OnTimeUpdate);
            }

            if (OpenButton != null)
            {
                OpenButton.onClick.RemoveListener(OnOpenClicked);
            }

            if (PreviewButton != null)
            {
                PreviewButton.onClick.RemoveListener(OnOpenClicked);
            }

            if (SkipButton != null)
            {
                SkipButton.onClick.RemoveListener(OnSkipClicked);
            }

            if (ClaimButton != null)
            {
                ClaimButton.onClick.RemoveListener(OnClaimClicked);
            }

            if (PlayfabManager.Instance)
            {
                PlayfabManager.Instance.OnChestOpened.RemoveListener(OnChestOpened);
            }

            GlobalData.TruhlyData.GetTruhla(SlotIndex).OnChangedSignal.RemoveListener(OnTruhlaDataChanged);
        }

        /// <summary>
        /// Claims the chest exactly as the claim button does, including the click sound and the
        /// claim window.
        /// </summary>
        public void ClaimTutorialChest()
        {
            OnClaimClicked();
        }

        private void OnTruhlaDataChanged(Truhla truhla)
        {
            UpdateGraphic();
        }

        /// <summary>
        /// Redraws by replaying the timer's current state through the state handler.
        /// </summary>
        private void UpdateGraphic()
        {
            OnTimerStateChange(GroupTimer.State);
        }

        private void OnChestOpened()
        {
            UpdateGraphic();
        }

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            Truhla truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            // The reward key uses a capital "Slot"+SlotIndex, while the timer params checked in
            // the Expired case use lowercase "slot"+index.
            string slotString = "Slot" + SlotIndex;
            ChestSlotReward chestReward = ChestManager.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(slotString));
            // This only logs; with a null reward the claimable branch is skipped and the timer
            // state decides the view.
            if (chestReward == null && truhla.ChestID != ChestID.Undefined)
            {
                Debug.LogError("null reward but chest is not undefined");
            }

            // A claimable reward takes priority over every timer state: only the claim button
            // shows, the timer text is hidden and the countdown listener is detached, then the
            // method returns.
            if (chestReward != null && chestReward.IsClaimable())
            {
                if (truhla.ChestID != ChestID.Undefined)
                {
                    Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                    ChestGO.gameObject.SetActive(true);
                    PreviewButton.gameObject.SetActive(true);
                    EmptyChestGO.gameObject.SetActive(false);
                    ChestImage.sprite = chest.ChestClosedIcon;
                    if (ChestName != null)
                    {
                        ChestName.Term = chest.NameTerm.Term;
                    }
                }
                else
                {
                    ChestGO.gameObject.SetActive(false);
                    PreviewButton.gameObject.SetActive(false);
                    EmptyChestGO.gameObject.SetActive(true);
                }

                if (TimerText != null)
                {
                    TimerText.gameObject.SetActive(false);
                }

                OpenButton.gameObject.SetActive(false);
                SkipButton.gameObject.SetActive(false);
                ClaimButton.gameObject.SetActive(true);
                // A UT of zero turns NoTimerIco on, and any other value turns it off.
                if (chestReward.UT == 0)
                {
                    NoTimerIco.gameObject.SetActive(true);
                }
                else
                {
                    NoTimerIco.gameObject.SetActive(false);
                }

                GroupTimer.SignalOnTimeChange.RemoveListener(OnTimeUpdate);

                if (ActiveAnimationController != null)
                    ActiveAnimationController.IsActive = true;

                return;
            }

            switch (newState)
            {
                // Undefined state: the slot looks empty, with every button and the timer text
                // hidden.
                case TimerController.TimerState.Undefined:
                    if (TimerText != null)
                    {
                        TimerText.gameObject.SetActive(false);
                    }
                    OpenButton.gameObject.SetActive(false);
                    PreviewButton.gameObject.SetActive(false);
                    SkipButton.gameObject.SetActive(false);
                    ClaimButton.gameObject.SetActive(false);
                    ChestGO.gameObject.SetActive(false);
                    EmptyChestGO.gameObject.SetActive(true);
                    if (ActiveAnimationController != null)
                        ActiveAnimationController.IsActive = false;
                    break;
                // NotRunning state: a chest waiting to be started shows the open button and its
                // full unlock time as fixed text, while an empty slot hides both.
                case TimerController.TimerState.NotRunning:
                    if (truhla.ChestID != ChestID.Undefined)
                    {
                        Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                        ChestGO.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);
                        ChestImage.sprite = chest.ChestClosedIcon;
                        if (ChestName != null)
                        {
                            ChestName.Term = chest.NameTerm.Term;
                        }

                        // Plays the new-chest animation at most once, because ShowNewChestAnim
                        // clears NewFlag.
                        ShowNewChestAnim(truhla, chest);

                        OpenButton.gameObject.SetActive(true);
                        if (ActiveAnimationController != null)
                            ActiveAnimationController.IsActive = true;
                        // The unlock time comes from the slot reward when one exists and from the
                        // chest definition otherwise, so a reward with UT 3600 shows 3600 seconds
                        // whatever chest.UnlockSeconds holds.
                        int unlockSeconds;
                        if (chestReward != null)
                        {
                            // In this state NoTimerIco also depends on AlbumTutorial5Played, while
                            // the other states show it on UT alone.
                            if (chestReward.UT == 0 && GlobalData.HintsData.AlbumTutorial5Played)
                            {
                                NoTimerIco.gameObject.SetActive(true);
                            }
                            else
                            {
                                NoTimerIco.gameObject.SetActive(false);
                            }

                            unlockSeconds = chestReward.UT;
                        }
                        else
                        {
                            unlockSeconds = chest.UnlockSeconds;
                        }
                        if (TimerText != null)
                        {
                            TimerText.gameObject.SetActive(true);
                            TimerText.text = DateTimeHelper.TimeToStringHighest2(unlockSeconds);
                        }
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);
                        OpenButton.gameObject.SetActive(false);
                        if (ActiveAnimationController != null)
                            ActiveAnimationController.IsActive = false;
                        if (TimerText != null)
                        {
                            TimerText.gameObject.SetActive(false);
                        }
                    }
                    SkipButton.gameObject.SetActive(false);
                    PreviewButton.gameObject.SetActive(false);
                    ClaimButton.gameObject.SetActive(false);
                    break;
                // Running state: every slot shows its chest, but only the slot whose UniqueID
                // equals TimerParam gets the skip button and a live countdown; the other slots
                // hide all their buttons.
                case TimerController.TimerState.Running:
                    if (truhla.ChestID != ChestID.Undefined)
                    {
                        Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                        ChestGO.gameObject.SetActive(true);
                        PreviewButton.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);
                        ChestImage.sprite = chest.ChestClosedIcon;
                        if (ChestName != null)
                        {
                            ChestName.Term = chest.NameTerm.Term;
                        }
                        if (chestReward != null && chestReward.UT == 0)
                        {
                            NoTimerIco.gameObject.SetActive(true);
                        }
                        else
                        {
                            NoTimerIco.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        PreviewButton.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);
                    }

                    if (UniqueID == GroupTimer.TimerParam)
                    {
                        if (TimerText != null)
                        {
                            TimerText.gameObject.SetActive(true);
                        }

                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(true);
                        ClaimButton.gameObject.SetActive(false);

                        // The listener is added on every Running redraw and removed on expiry, in
                        // the claimable case or on hide. The direct OnTimeUpdate call fills in the
                        // text before the first tick arrives.
                        GroupTimer.SignalOnTimeChange.AddListener(OnTimeUpdate);
                        OnTimeUpdate(GroupTimer.GetRemainingTimeInSeconds());
                    }
                    else
                    {
                        if (TimerText != null)
                        {
                            TimerText.gameObject.SetActive(false);
                        }

                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(false);

                        Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                        ShowNewChestAnim(truhla, chest);
                    }
                    if (ActiveAnimationController != null)
                        ActiveAnimationController.IsActive = false;
                    break;
                // Expired state: if the timer's param names none of the four slots, the timer is
                // pointed at the first occupied slot by starting it at zero seconds and expiring
                // it at once. An index of 0 or less leaves the timer as it is.
                case TimerController.TimerState.Expired:
                    if (GroupTimer.TimerParam != "slot1" && GroupTimer.TimerParam != "slot2" &&
                        GroupTimer.TimerParam != "slot3" && GroupTimer.TimerParam != "slot4")
                    {
                        int index = GlobalData.TruhlyData.GetIndexOfFirstOccupiedSlot();
                        if (index > 0)
                        {
                            GroupTimer.StartTimer(0f, "slot" + index);
                            GroupTimer.ExpireTimer();
                        }
                    }
                    if (truhla.ChestID != ChestID.Undefined)
                    {
                        Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                        ChestGO.gameObject.SetActive(true);
                        PreviewButton.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);
                        ChestImage.sprite = chest.ChestClosedIcon;
                        if (ChestName != null)
                        {
                            ChestName.Term = chest.NameTerm.Term;
                        }
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        PreviewButton.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);
                    }
                    // Only the slot that owns the expired timer offers the claim button; every
                    // other slot hides all its buttons.
                    if (UniqueID == GroupTimer.TimerParam)
                    {
                        if (TimerText != null)
                        {
                            TimerText.gameObject.SetActive(false);
                        }

                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(true);
                        if (chestReward != null && chestReward.UT == 0)
                        {
                            NoTimerIco.gameObject.SetActive(true);
                        }
                        else
                        {
                            NoTimerIco.gameObject.SetActive(false);
                        }
                        
                        // Stops the countdown text updates for this slot now that its time has run
                        // out.
                        GroupTimer.SignalOnTimeChange.RemoveListener(OnTimeUpdate);
                        if (ActiveAnimationController != null)
                            ActiveAnimationController.IsActive = true;
                    }
                    else
                    {
                        if (TimerText != null)
                        {
                            TimerText.gameObject.SetActive(false);
                        }

                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(false);
                        if (ActiveAnimationController != null)
                            ActiveAnimationController.IsActive = false;
                    }
                    break;
                default:
                    // Any state value other than the four handled ones throws.
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        /// <summary>
        /// Runs only when the slot is flagged as new and an animation is assigned. NewFlag is
        /// cleared first, so later redraws skip the animation.
        /// </summary>
        private void ShowNewChestAnim(Truhla truhla, Chest chest)
        {
            if (truhla.NewFlag && ChestSlotAnimation != null)
            {
                truhla.NewFlag = false;
                ChestSlotAnimation.gameObject.SetActive(true);
                ChestSlotAnimation.Animate(chest.ChestClosedIcon);
            }
        }

        /// <summary>
        /// Receives the remaining seconds from the timer's time signal, or from a direct call, and
        /// writes them formatted by DateTimeHelper.
        /// </summary>
        private void OnTimeUpdate(double remainingTime)
        {
            if (TimerText != null)
            {
                TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
            }
        }

        /// <summary>
        /// Opens the speedup window for this slot's chest and passes the slot index, UniqueID and
        /// timer ID. OnSpeedupWndClosed handles whatever the window returns.
        /// </summary>
        private void OnOpenClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Truhla truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

            WindowManager.Instance.OpenWindowOnRoot(
                WindowID.ChestSpeedup,
                ChestSlotSpeedupSetup.GetNew(chest, SlotIndex, UniqueID, GroupTimer.TimerID),
                OnSpeedupWndClosed
            );
        }

        /// <summary>
        /// Opens the same speedup window as the open button, with an extra true argument that
        /// distinguishes the skip path.
        /// </summary>
        private void OnSkipClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Truhla truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

            WindowManager.Instance.OpenWindowOnRoot(
                WindowID.ChestSpeedup,
                ChestSlotSpeedupSetup.GetNew(chest, SlotIndex, UniqueID, GroupTimer.TimerID, true),
                OnSpeedupWndClosed
            );
        }

        private void OnSpeedupWndClosed(WindowReturnData windowReturnData)
        {

            // Acts only when the window returns a ChestSlotSpeedupResult; any other result is
            // ignored.
            if (windowReturnData.Result is ChestSlotSpeedupResult)
            {
                // When this slot's own timer has already expired, its expired entry is cleared
                // before the claim window can open.
                if (GroupTimer.State == TimerController.TimerState.Expired && GroupTimer.TimerParam == UniqueID)
                {
                    GroupTimer.RemoveExpiredTimer();
                    shouldRemoveTimer = true;
                }
                // The timer is read again after any removal above. The claim window opens if the
                // timer is still expired or belongs to another slot.
                if (GroupTimer.State == TimerController.TimerState.Expired || GroupTimer.TimerParam != UniqueID)
                {
                    WindowManager.Instance.OpenWindowOnRoot(
                   WindowID.ClaimChest,
                   SlotIndex
               );
                }
            }
        }

        private void OnClaimClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            // Steps run in this order: clear the expired timer, open the slot's chest through
            // PlayfabManager, log the chest ID, open the claim window, drop the reward's timer,
            // then reset the chest timers.
            GroupTimer.RemoveExpiredTimer();
            Truhla truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            // The server open runs only for slots 1 to 4, while the logging and the claim window
            // run for any SlotIndex.
            if (SlotIndex >= 1 && SlotIndex <= 4)
            {
                string slotString = "Slot" + SlotIndex;
                PlayfabManager.Instance.OpenChest(ChestIDUtils.ChestSlotStringToID(slotString), true);
                ClaimButton.gameObject.SetActive(false);
            }

            FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(truhla.ChestID));

            WindowManager.Instance.OpenWindowOnRoot(
                WindowID.ClaimChest,
                SlotIndex
            );

            string slotStringChest = "Slot" + SlotIndex;
            // The reward is looked up again by the same "Slot" key, and its timer is removed only
            // when the slot has a reward.
            ChestSlotReward chestReward = ChestManager.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(slotStringChest));
            if (chestReward != null)
            {
                chestReward.RemoveTimer();
            }
            shouldRemoveTimer = false;
            
            PlayfabManager.Instance.ResetChestTimers();
        }
	}
}

/*
 * Drives the savings jar window, keeping its display in step with the jar's balance, fullness and
 * tier, and letting the player break, feed or claim it. OnEnable subscribes to the jar manager's
 * signals and the ad result signal, and OnDisable removes the same listeners. PrepareToOpenWindow
 * sets the starting state. Breaking is reached three ways: the free button, a successful purchase,
 * or a tutorial event. Breaking swaps the jar art and leaves only the claim button, and claiming
 * hands the coins over through the manager and closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Adverts;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class PiggyBankWindowController : WindowControllerExtended
    {
        public PurchaseButton PurchaseButton;
        public Button BreakButtonPaid;
        public Button BreakButtonFree;
        public Button ClaimButton;
        public Button CloseButton;
        public Button VideoButton;
        public CurrencyDisplay BalanceDisplay;
        public CurrencyDisplay ClaimAmountDisplay;

        public GameObject PiggyDefault;
        public GameObject PiggyBroken;

        public GameObject RibbonFull;

        /// <summary>
        /// Each index is a tier number; SetTier activates only the image whose index equals the
        /// current tier, so a tier outside the array hides them all.
        /// </summary>
        public GameObject[] TierImages;

        public TutorialTask Tutorial14;

        private bool _showingVideo;

        private const string PiggyFeedVideoID = "piggyfeed";

        /// <summary>
        /// Highest balance seen by this window instance; it feeds the claim display so that figure
        /// never drops when the balance falls.
        /// </summary>
        private long _claimAmount = 0;

        /// <summary>
        /// Each listener added here has a matching removal in OnDisable, so re-enabling the window
        /// never registers a handler twice.
        /// </summary>
        private void OnEnable()
        {
            if (BreakButtonPaid != null)
            {
                BreakButtonPaid.onClick.AddListener(OnBreakButtonClicked);
            }
            if (BreakButtonFree != null)
            {
                BreakButtonFree.onClick.AddListener(OnBreakButtonClicked);
            }
            if (ClaimButton != null)
            {
                ClaimButton.onClick.AddListener(OnClaimButtonClicked);
            }
            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseButtonClicked);
            }

            Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankBalanceChanged.AddListener(OnBalanceChanged);
            Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankFull.AddListener(OnFullChanged);
            Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankTierChanged.AddListener(SetTier);

            // Called directly so the tier images and the purchase product match the current tier
            // before any tier signal arrives.
            SetTier(Singleton<PiggyBankManager>.Instance.CurrentTier);

            if (VideoButton != null)
            {
                VideoButton.onClick.AddListener(OnVideoButtonClicked);
                TextMeshProUGUI t = VideoButton.GetComponentInChildren<TextMeshProUGUI>();
                if (t != null)
                {
                    // Labels the button with the coins one completed video adds; for example, a
                    // FeedAmount of 50 gives "+50".
                    t.text = "+" + Singleton<PiggyBankManager>.Instance.FeedAmount;
                }
            }
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            if (BreakButtonPaid != null)
            {
                BreakButtonPaid.onClick.RemoveListener(OnBreakButtonClicked);
            }
            if (BreakButtonFree != null)
            {
                BreakButtonFree.onClick.RemoveListener(OnBreakButtonClicked);
            }
            if (ClaimButton != null)
            {
                ClaimButton.onClick.RemoveListener(OnClaimButtonClicked);
            }
            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
            }

            // The null check lets the window tear down when the manager singleton is already gone.
            if (Singleton<PiggyBankManager>.Instance != null)
            {
                Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankBalanceChanged.RemoveListener(OnBalanceChanged);
                Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankFull.RemoveListener(OnFullChanged);
                Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankTierChanged.RemoveListener(SetTier);
            }

            if (VideoButton != null)
            {
                VideoButton.onClick.RemoveListener(OnVideoButtonClicked);
            }
            if (Singleton<AAdsManager>.Instance != null)
            {
                Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
            }
        }

        void ShowVideoButton(bool show)
        {
            if (!VideoButton)
            {
                return;
            }
            VideoButton.gameObject.SetActive(show);
        }

        public void OnVideoButtonClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // The button stays hidden while the ad plays and is shown again only by
            // OnVideoCompleted when the video finished.
            ShowVideoButton(false);
            _showingVideo = true;

            if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady)
            {
                // Showing the ad can pause the app, so the PlayFab manager is asked to skip the
                // resync on the next unpause.
                Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
                Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(PiggyFeedVideoID);
            }
            else
            {
                _showingVideo = false;
                ShowVideoButton(true);
            }
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // Every rewarded ad reports through the same signal, so results from other placements
            // are ignored by ID.
            if (locationID == PiggyFeedVideoID)
            {
                if (completed)
                {
                    Singleton<PiggyBankManager>.Instance.FeedWithVideo();
                    ShowVideoButton(true);
                    Singleton<PlayfabManager>.Instance.LogUseVideoReward();
                }
            }
        }

        /// <summary>
        /// A verified, successful purchase breaks the jar; a failed one leaves the window
        /// unchanged.
        /// </summary>
        public void OnPurchaseVerified(Product product, bool successsful, string failureReason)
        {
            if (successsful)
            {
                BreakPiggyBank();
            }
        }

        /// <summary>
        /// Hides the tutorial overlay for two seconds of real time while the jar breaks; real time
        /// means a paused timeScale does not stretch the wait.
        /// </summary>
        IEnumerator WaitingForAnimationEnd(TutorialMainWindow window)
        {
            window.gameObject.SetActive(false);
            yield return new WaitForSecondsRealtime(2.0f);
            window.gameObject.SetActive(true);
        }
        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            // The event is consumed whenever it carries a parameter, but only progress 1 breaks
            // the jar and hides the tutorial overlay.
            if (eventID == DestroyPig.UpdateScreenID && param != null)
            {
                // The parameter must be a boxed int, or the cast throws.
                int progress = (int)param;
                if (progress == 1)
                {
                    OnBreakButtonClicked();
                    TutorialMainWindow[] tm = FindObjectsOfType(typeof(TutorialMainWindow)) as TutorialMainWindow[];

                    if (tm.Length > 0)
                        StartCoroutine(WaitingForAnimationEnd(tm[0]));
                }

                stopPropagation = true;
            }
            else
            {
                stopPropagation = false;
            }
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            PiggyBankManager manager = Singleton<PiggyBankManager>.Instance;

            UpdateBalanceText(manager.Balance);

            if (BreakButtonPaid != null)
            {
                // Exactly one break button is visible: with 0 free uses the paid one shows, with 1
                // or more the free one does.
                BreakButtonPaid.gameObject.SetActive(manager.FreeUsesRemaining <= 0);
            }
            if (BreakButtonFree != null)
            {
                BreakButtonFree.gameObject.SetActive(manager.FreeUsesRemaining > 0);
                // The tutorial opens only while it is unplayed and the jar is full, highlighting
                // the free break and claim buttons.
                if (Tutorial14 != null && !GlobalData.HintsData.Tutorial14Played && Singleton<PiggyBankManager>.Instance.IsFull)
                {
                    var gameObjects = new List<GameObject>() { BreakButtonFree.gameObject , ClaimButton.gameObject};
                    Singleton<WindowManager>.Instance.OpenWindowOnRoot(
                        WindowID.TutorialMain,
                        new TutorialContext(
                            Tutorial14,
                            TutorialMainWindow.GetObjectTransforms(gameObjects),
                            this,
                            true),
                        TutorialBtnDestroyCallback);
                }
            }

            DisplayRibbonFull(manager.IsFull);
        }


        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            FirebaseManager.LogNewScreen(WindowID.PiggyBank.ToString(), FirebaseManager.PuppetScreenClass.Menu);
        }

        /// <summary>
        /// When the tutorial window closes, hint progress is saved and the jar is claimed, which
        /// also closes this window.
        /// </summary>
        private void TutorialBtnDestroyCallback(WindowReturnData windowReturnData)
        {
            GlobalData.HintsData.Save();
            OnClaimButtonClicked();
        }

        private void SetTier(int tier)
        {
            if (TierImages != null)
            {
                for (int i = 0; i < TierImages.Length; i++)
                {
                    if (TierImages[i] != null)
                    {
                        TierImages[i].SetActive(i == tier);
                    }
                }
            }

            // The product comes from the manager's current tier definition rather than from the
            // tier argument.
            PurchaseButton.ProductID = Singleton<PiggyBankManager>.Instance.CurrentTierDefinition.ProductID;
        }

        private void OnBreakButtonClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // With no free uses left this does nothing; the paid route breaks the jar through
            // OnPurchaseVerified instead.
            if (Singleton<PiggyBankManager>.Instance.FreeUsesRemaining > 0)
            {
                FirebaseManager.LogPiggyBankOpen(Singleton<PiggyBankManager>.Instance.Balance, true, Singleton<PiggyBankManager>.Instance.CurrentTierID);
                Singleton<PiggyBankManager>.Instance.GetFreePiggy();
                BreakPiggyBank();
            }
        }

        private void OnClaimButtonClicked()
        {
            // Marking the tutorial played stops PrepareToOpenWindow from opening it again.
            GlobalData.HintsData.TutorialCompleted(new List<string>() { "Tutorial14Played" });
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            SoundManager.PlaySFX(SoundModel.Instance.Coins);
            Singleton<PiggyBankManager>.Instance.Claim();
            CloseWindow();
        }

        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }

        private void OnBalanceChanged(int newBalance, int oldBalance)
        {
            UpdateBalanceText(newBalance);
        }

        private void OnFullChanged(bool isFull)
        {
            DisplayRibbonFull(isFull);
        }

        private void BreakPiggyBank()
        {
            // Stops balance updates after breaking, so the displayed amounts stay at what is being
            // claimed.
            Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankBalanceChanged.RemoveListener(OnBalanceChanged);

            SoundManager.PlaySFX(SoundModel.Instance.PiggyBankBreak, false, 0.5f);
            if (PiggyDefault != null)
            {
                PiggyDefault.SetActive(false);
            }
            if (PiggyBroken != null)
            {
                PiggyBroken.SetActive(true);
            }
            if (BreakButtonFree != null)
            {
                BreakButtonFree.gameObject.SetActive(false);
            }
            if (BreakButtonPaid != null)
            {
                BreakButtonPaid.gameObject.SetActive(false);
            }
            if (ClaimButton != null)
            {
                ClaimButton.gameObject.SetActive(true);
            }
            if (CloseButton != null)
            {
                CloseButton.gameObject.SetActive(false);
            }
        }

        private void UpdateBalanceText(int balance)
        {
            // For example, a balance of 300 followed by 0 shows 0 as the balance and still shows
            // 300 as the claim amount.
            _claimAmount = MathHelper.Max(balance, _claimAmount);
            if (BalanceDisplay != null)
            {
                BalanceDisplay.SetCurrency(balance);
            }
            if (ClaimAmountDisplay != null)
            {
                ClaimAmountDisplay.SetCurrency(_claimAmount);
            }
        }

        private void DisplayRibbonFull(bool display)
        {
            if (RibbonFull != null)
            {
                RibbonFull.SetActive(display);
            }
        }
    }
}

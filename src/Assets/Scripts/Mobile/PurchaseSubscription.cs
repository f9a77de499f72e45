/*
 * Drives a subscription panel: it picks the product the purchase button points at, shows amounts,
 * the day counter and localized titles, and lets an active subscriber claim the daily reward.
 * Refresh does this work at start, on each subscription data update and on each state change of
 * the midnight timer. An active subscription is shown before any new offer. With none active, an
 * offer is chosen from the definitions by the player's spending. The chosen product ID is stored
 * on IAPPurchaseButton and read back through _productId.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
    public class PurchaseSubscription : MonoBehaviour
    {
        public TextMeshProUGUI AmountPerDay;
        public TextMeshProUGUI TotalAmount;
        public TextMeshProUGUI ValueTimes;
        public TextMeshProUGUI ForXDays;
        public TextMeshProUGUI DaysRemaining;
        public MidnightTimer Timer;
        public GameObject TimerDisplay;
        public TextMeshProUGUI TimerText;

        public PurchaseButton IAPPurchaseButton;
        public Button ClaimButton;
        /// <summary>
        /// Invoked after a successful purchase or a successful verification, and may be null.
        /// </summary>
        public Action OnPurchaseCallback;
        public GameObject Loading;

        public Localize LocalizeTitle;
        public I2TermSelector TermMonthly, TermWeekly;
        public Localize LocalizeForXDays;
        public I2TermSelector TermFor30Days, TermFor7Days;

        /// <summary>
        /// The daily reward of the active subscription, built by Refresh. Claims are ignored until
        /// it is set.
        /// </summary>
        private CurrencyAmount Reward;
        private bool bRefreshing;

        private void Start()
        {
            if (ClaimButton != null)
            {
                ClaimButton.onClick.AddListener(OnClaimClicked);
            }

            Refresh();
            Singleton<SubscriptionsManager>.Instance.OnSubscriptionDataUpdated.AddListener(Refresh);
            Timer.SignalOnTimerStateChange.AddListener(OnTimerStateChanged);
        }

        private void OnDestroy()
        {
            if (Singleton<SubscriptionsManager>.Instance != null)
            {
                Singleton<SubscriptionsManager>.Instance.OnSubscriptionDataUpdated.RemoveListener(Refresh);
            }

            if (ClaimButton != null)
            {
                ClaimButton.onClick.RemoveListener(OnClaimClicked);
            }

            Timer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChanged);
        }

        /// <summary>
        /// On success this shows the loading indicator and plays the coin sound. A failure leaves
        /// the panel unchanged.
        /// </summary>
        public void OnPurchaseResult(Product product, bool successful, PurchaseFailureReason failureReason)
        {
            if (successful)
            {
                Loading.SetActive(true);
                SoundManager.PlaySFX(SoundModel.Instance.Coins);

                if (OnPurchaseCallback != null)
                {
                    OnPurchaseCallback();
                }
            }
        }

        /// <summary>
        /// Handles a verification outcome the same way as OnPurchaseResult. The failure reason is
        /// not used.
        /// </summary>
        public void OnVerificationResult(Product product, bool successful, string failureReason)
        {
            if (successful)
            {
                Loading.SetActive(true);
                SoundManager.PlaySFX(SoundModel.Instance.Coins);

                if (OnPurchaseCallback != null)
                {
                    OnPurchaseCallback();
                }
            }
        }

        /// <summary>
        /// Null when no purchase button is assigned, which makes OnClaimClicked return early.
        /// </summary>
        private string _productId { get { return IAPPurchaseButton != null ? IAPPurchaseButton.ProductID : null; } }
        private void OnClaimClicked()
        {
            if (Reward == null || _productId == null)
            {
                return;
            }

            // The claim button is hidden before the reward is added and the server claim is sent,
            // so a repeated click cannot claim twice. Loading stays on until a later Refresh turns
            // it off.
            ClaimButton.gameObject.SetActive(false);

            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Currency.Instance.AddCurrencyLocal(Reward);
            Singleton<PlayfabManager>.Instance.ClaimSubscription(_productId);
            Loading.SetActive(true);
        }

        private void OnTimerStateChanged(TimerController.TimerState newState)
        {
            Refresh();
        }

        private void PickAppropriateOffer(Dictionary<string, SubscriptionDefinition> definitions)
        {
            // The ideal price is half the player's lifetime USD spend, with a floor of 6. For
            // example, a spend of 20 gives 10 and a spend of 4 gives 6.
            uint idealPrice = (uint)Mathf.Max(Singleton<PlayfabManager>.Instance.Player.ValueToDateInUSD / 2, 6f);
            KeyValuePair<string, SubscriptionDefinition> pick;
            try
            {
                // Last takes the final fitting entry in dictionary enumeration order, which is not
                // necessarily the most expensive one.
                pick = definitions.Last(def => def.Value.Cost <= idealPrice);
            }
            catch (InvalidOperationException)
            {
                // If no definition fits, Last throws, and the definition with the smallest
                // days-times-cost product is taken instead.
                pick = definitions.OrderBy(def => def.Value.NumOfDays * def.Value.Cost).First();
            }

            IAPPurchaseButton.ProductID = pick.Key;
        }

        private void Refresh()
        {
            if (Singleton<SubscriptionsManager>.Instance.ActiveSubscriptions != null && Singleton<SubscriptionsManager>.Instance.ActiveSubscriptions.Count > 0)
            {
                // The first active subscription key becomes the displayed product.
                IAPPurchaseButton.ProductID = Singleton<SubscriptionsManager>.Instance.ActiveSubscriptions.Keys.First();

                // An expired entry is removed locally and cancelled on PlayFab. Refresh then
                // recurses to show the next active subscription or, once none are left, an offer.
                if (!Singleton<SubscriptionsManager>.Instance.IsActive(_productId))
                {
                    Singleton<SubscriptionsManager>.Instance.ActiveSubscriptions.Remove(_productId);
                    Singleton<PlayfabManager>.Instance.CancelSubscription(_productId);
                    Refresh();
                    return;
                }
            }
            else if (Singleton<SubscriptionsManager>.Instance.SubscriptionDefs != null && Singleton<SubscriptionsManager>.Instance.SubscriptionDefs.Count > 0)
            {
                PickAppropriateOffer(Singleton<SubscriptionsManager>.Instance.SubscriptionDefs);
            }

            // This is empty when the button has no product ID, which can happen when there is
            // neither an active subscription nor a loaded definition. The panel then stays as it
            // is.
            if (string.IsNullOrEmpty(_productId))
            {
                return;
            }

            Loading.SetActive(false);
            bool definitionAvailable = Singleton<SubscriptionsManager>.Instance.SubscriptionDefs.TryGetValue(_productId, out SubscriptionDefinition def);
            bool active = Singleton<SubscriptionsManager>.Instance.ActiveSubscriptions.TryGetValue(_productId, out SubscriptionUserData userData);

            // A product found in neither dictionary leaves every text as it was.
            if (!definitionAvailable && !active)
            {
                return;
            }

            if (definitionAvailable)
            {
                ValueTimes.text = def.ValueTimes + "x";
            }
            DaysRemaining.gameObject.SetActive(active);
            ForXDays.gameObject.SetActive(!active);
            IAPPurchaseButton.gameObject.SetActive(!active && !bRefreshing);

            if (active)
            {
                // StartTime and LastClaimTime are Unix seconds, converted by adding them to the
                // 1970 epoch.
                DateTime epoch = new DateTime(1970, 1, 1);
                DateTime startTime = epoch + TimeSpan.FromSeconds(userData.StartTime);
                DateTime lastClaim = epoch + TimeSpan.FromSeconds(userData.LastClaimTime);

                TimeSpan marginalTime = DateTime.UtcNow - startTime;
                // Counts only whole days elapsed since the start.
                int days = marginalTime.Days;

                // One claim is allowed per UTC day: the last claim must fall before today's UTC
                // midnight.
                bool canClaim = lastClaim < DateTime.UtcNow.Date;
                AmountPerDay.text = userData.AmountPerDay.ToString();
                TotalAmount.text = (userData.AmountPerDay * userData.NumOfDays).ToString();

                // Adds one day once today's claim is made. For example, a start 2 days and 5 hours
                // ago with today's claim already made shows 3 out of NumOfDays.
                DaysRemaining.text = string.Format("{0}/{1}", days + (canClaim ? 0 : 1), userData.NumOfDays);
                // The saved currency value selects an abbreviation, which SaveIDtoID turns into
                // the reward's currency ID.
                Reward = new CurrencyAmount(CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[userData.Currency]), userData.AmountPerDay);
                // Only exactly 7 days counts as weekly. Any other length uses the monthly and
                // 30-day terms.
                if (userData.NumOfDays == 7)
                {
                    LocalizeTitle.Term = TermWeekly.Term;
                    LocalizeForXDays.Term = TermFor7Days.Term;
                }
                else
                {
                    LocalizeTitle.Term = TermMonthly.Term;
                    LocalizeForXDays.Term = TermFor30Days.Term;
                }

                // The claim button and the countdown never show together. The countdown appears
                // only after today's claim is done.
                ClaimButton.gameObject.SetActive(canClaim);
                TimerDisplay.gameObject.SetActive(!canClaim);
            }
            else
            {
                // Reached only with a definition available, because the case with neither returned
                // above, so def is set here.
                AmountPerDay.text = def.AmountPerDay.ToString();
                TotalAmount.text = (def.AmountPerDay * def.NumOfDays).ToString();
                ClaimButton.gameObject.SetActive(false);
                TimerDisplay.gameObject.SetActive(false);
                if (def.NumOfDays == 7)
                {
                    LocalizeTitle.Term = TermWeekly.Term;
                    LocalizeForXDays.Term = TermFor7Days.Term;
                }
                else
                {
                    LocalizeTitle.Term = TermMonthly.Term;
                    LocalizeForXDays.Term = TermFor30Days.Term;
                }
            }
        }
    }
}

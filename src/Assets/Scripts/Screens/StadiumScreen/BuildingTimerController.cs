using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Core.Timer;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Upgrades;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Buldings;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.StadiumScreen
{   
    public class BuildingTimerController : TimerController
    {
        #region Variables
        [Header("Buy/UpgradeButton")]
        public GameObject BuyUpgradeGameObject;
        public UpgradeRequirementsDisplay UpgradeRequirementsDisplay;
        public Button BuyUpgradeButton;
        public CurrencyDisplay BuyUpgradePrice;
        public Text BuyUpgradeTime;
        [Header("SkipButton")]
        public GameObject SkipGameObject;
        public Button SkipButton;
        public Button SkipVideoButton;
        public Text SkipVideoTimeText;
        public Text UpgradingTimeText;
        public CurrencyDisplay SkipPrice;
        [Header("Upgrade animation")]
        public GameObject UpgradeAnimation;

        public BuildingPopupData BuildingData { get; set; }

        public int ButtonPriceRefreshRate = 5;

        public bool ShowingVideo { get; set; }

        private double _lastRemainingTime;
        private double _videoSkipTime;

        const string SkipUpgradeVideoID = "SkipBuildingUpgrade";
        #endregion
        /// <summary>
        /// Gets called with enabling the monoBehaiviuor
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            
            RegisterListeners();
            
            SkipVideoButton.onClick.AddListener(OnVideoClicked);
            if (MobileManager.Instance != null)
            {
                MobileManager.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
            }
        }

        /// <summary>
        /// Gets called with disabling the monoBehaiviuor
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (UpgradeAnimation != null)
            {
                UpgradeAnimation.SetActive(false);
            }
            UnregisterListeners();
            SkipVideoButton.onClick.RemoveListener(OnVideoClicked);
            if (MobileManager.Instance != null)
            {
                MobileManager.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
            }
        }

        /// <summary>
        /// Registers needed listeners
        /// </summary>
        private void RegisterListeners()
        {
          
            if (BuyUpgradeButton != null)
            {
                BuyUpgradeButton.onClick.AddListener(OnBuyUpgradeClicked);
            }
            if (SkipButton != null)
            {
                SkipButton.onClick.AddListener(OnSkipClicked);
            }

            SignalOnTimeChange.AddListener(UpdateSkipPrice);
        }

        /// <summary>
        /// Unregisters all needeed listeners
        /// </summary>
        private void UnregisterListeners()
        {
          
            if (BuyUpgradeButton != null)
            {
                BuyUpgradeButton.onClick.RemoveListener(OnBuyUpgradeClicked);
            }
            if (SkipButton != null)
            {
                SkipButton.onClick.RemoveListener(OnSkipClicked);
            }
            SignalOnTimeChange.RemoveListener(UpdateSkipPrice);
        }

        /// <summary>
        /// Updates the time
        /// </summary>
        public override void UpdateTime()
        {
            UpgradingTimeText.text = TimerManager.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }

        /// <summary>
        /// Updates the skip price and the video skip time
        /// </summary>
        private void UpdateSkipPrice(double remainingTime)
        {
            //try to refresh the price first time and when greater or equal then the max diference
            double diff = _lastRemainingTime - remainingTime;
            // The first call runs with _lastRemainingTime at 0, so diff is negative and the price
            // is always drawn; after that it only refreshes once the timer has dropped by
            // ButtonPriceRefreshRate seconds or more (5 by default), or when a video skip or new
            // timer makes remaining time jump up.
            if (diff < 0 || diff >= ButtonPriceRefreshRate)
            {
                //the price is display in seconds
                SkipPrice.SetCurrency(CurrencyID.Diamonds, TimerConstants.DiamondPriceForTimeSkip(GetRemainingTimeInSeconds()));
                // The video skip amount is worked out from the remaining time passed in by the
                // signal, while the diamond price above reads the remaining time again itself.
                _videoSkipTime = TimerConstants.TimeValueForVideoSkip(remainingTime);

                // When the video would take off all but under a second of what is left, the minus
                // label is hidden rather than showing a value equal to the whole timer.
                if (Mathf.Abs((float)(_videoSkipTime - remainingTime)) < 1)
                {
                    SkipVideoTimeText.gameObject.SetActive(false);
                }
                else
                {
                    SkipVideoTimeText.text = "-" + DateTimeHelper.TimeToStringHighest2(_videoSkipTime);
                    SkipVideoTimeText.gameObject.SetActive(true);
                }

                // Stored only when a refresh happens, so the 5 second step is measured from the
                // last drawn price, not from the previous tick.
                _lastRemainingTime = remainingTime;
            }
        }
        
        /// <summary>
        /// Gets called when the buy upgrade has been clicked
        /// </summary>
        private void OnBuyUpgradeClicked()
        {
            var steps = FindObjectsOfType(typeof(TutorialMainWindow)) as TutorialMainWindow[];
            // While any TutorialMainWindow exists in the scene the upgrade costs no coins, so the
            // tutorial can never stall on a lack of money.
            int value = steps.Length != 0 ? 0 : (int)BuildingData.TransactionPrice.Value;

            //if there are not enough coins to pay for the transaction, show message
            if (Currency.Instance.Coins < value)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                //create the shop window instance
                WindowDetail windowDetail = WindowManager.GetParentWindowDetail(gameObject);
                // windowDetail is null-checked only for the log call; ShowShop on the next line
                // still needs a parent window.
                FirebaseManager.LogShopScreenShow(NewShopWindowController.Tab.Coins.ToString(), windowDetail?.WindowId.ToString());
                windowDetail.ShowShop(NewShopWindowController.Tab.Coins);
            }
            else
            {
                //check for item requirements
                CurrencyAmount[] itemRequirements = UpgradeRequirementsDisplay.CurrentAmounts;
                // Items are checked before anything is spent, so a missing item leaves both coins
                // and items untouched.
                if (HasItems(itemRequirements))
                {
                    //remove the needed items
                    UseItems(itemRequirements);
                    //spend the needed coins and save the currency
                    Currency.Instance.SpendCurrency(CurrencyID.Coins, value);
                    // Items are spent with the third argument false and only this one Save
                    // follows, after the coin spend, so both changes are written together.
                    Currency.Instance.Save();
                    //start the timer
                    StartTimer((float) BuildingData.CurrentUpgradeTime, BuildingUtils.ToStringID(BuildingData.BuildingID));
                    SoundManager.PlaySFX(SoundModel.Instance.EffectBuildStart);
                    //no more need to show the buy button
                    BuyUpgradeGameObject.SetActive(false);
                    //show the skip button
                    SkipGameObject.SetActive(true);
                    //show the animation
                    if (UpgradeAnimation != null)
                    {
                        UpgradeAnimation.SetActive(true);
                    }

                    // The flag is saved only when it changes from false, avoiding a write on every
                    // further upgrade.
                    if (!GlobalData.BuildingsData.BuildingInProgress)
                    {
                        GlobalData.BuildingsData.BuildingInProgress = true;
                        GlobalData.BuildingsDS.Save();
                    }
                }
                else
                {
                    //get the missing items
                    CurrencyAmount firstMissingItem = GetFirstMissingItem(itemRequirements);
                    if (firstMissingItem != null)
                    {
                        SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                    }
                }
            }
        }

        /// <summary>
        /// Gets called when the skip has been clicked
        /// </summary>
        private void OnSkipClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            //get how much diamonds are needed to skip
            double remainingTime = GetRemainingTimeInSeconds();
            // Nothing is charged once the timer has run out or no timer is set.
            if (remainingTime <= 0 || CurrentTimerInfo == null)
            {
                return;
            }

            var steps = FindObjectsOfType(typeof(TutorialMainWindow)) as TutorialMainWindow[];
            // Skipping is free during the tutorial, the same rule as the coin price in
            // OnBuyUpgradeClicked.
            int diamondCount = steps.Length != 0 ? 0 : TimerConstants.DiamondPriceForTimeSkip(remainingTime);
            //if there are enough diamonds, skip
            if (Currency.Instance.Diamonds >= diamondCount)
            {
                //spend the needed diamonds and save the currency
                Currency.Instance.SpendCurrency(CurrencyID.Diamonds, diamondCount);
                Currency.Instance.Save();
                //expire
                TimerManager.Instance.tm.SetExpiredIfRunning(CurrentTimerInfo);
                // Resetting to 0 makes the next time signal give a negative diff, so the skip
                // price is redrawn at once.
                _lastRemainingTime = 0;
            }
            else
            {
                //create the shop window instance
                WindowDetail windowDetail = WindowManager.GetParentWindowDetail(gameObject);
                FirebaseManager.LogShopScreenShow(NewShopWindowController.Tab.Diamonds.ToString(), windowDetail.WindowId.ToString());
                windowDetail.ShowShop(NewShopWindowController.Tab.Diamonds);
            }
        }

        private void OnVideoClicked() 
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // The flag is set even when no video is ready, and is only cleared again by
            // OnVideoCompleted.
            ShowingVideo = true;
            if (MobileManager.Instance.IsRewardedVideoReady)
            {
                MobileManager.Instance.ShowRewardedVideoIfReady(SkipUpgradeVideoID);
            }
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            ShowingVideo = false;
            // The completion signal is shared, so only results for this video ID, fully watched,
            // shorten the timer.
            if (locationID == SkipUpgradeVideoID && completed)
            {
                double remainingTime = GetRemainingTimeInSeconds();
                // The skip is capped at what is left so RemoveTime never takes more than the timer
                // holds.
                if (_videoSkipTime > remainingTime)
                {
                    _videoSkipTime = remainingTime;
                }
                RemoveTime((float)_videoSkipTime);
            }
        }

        #region Helper

        /// <summary>
        /// Checks if there are the given item requirements
        /// </summary>
        /// <param name="itemRequirements">The item requirements to check</param>
        /// <returns>True if all are there else false</returns>
        private bool HasItems(CurrencyAmount[] itemRequirements)
        {
            //if there is nothing to require, continue
            if (itemRequirements == null)
            {
                // A null list means no item requirements, so the upgrade may go ahead.
                return true;
            }
            //go through the requirements
            for (int i = 0; i < itemRequirements.Length; i++)
            {
                //get the current requirement
                CurrencyAmount ci = itemRequirements[i];
                //if there are not the needed amounts, return false
                if (Currency.Instance.GetCurrency(ci.ID) < ci.Value)
                {
                    return false;
                }
            }

            //all are there, return true
            return true;
        }

        /// <summary>
        /// Returns the first requirement not met, with the amount still short; for example 3 needed
        /// and 1 held gives 2. Null when all are met or the list is null.
        /// </summary>
        private CurrencyAmount GetFirstMissingItem(CurrencyAmount[] itemRequirements)
        {
            if (itemRequirements == null)
            {
                return null;
            }
            
            for (int i = 0; i < itemRequirements.Length; i++)
            {
                CurrencyAmount ci = itemRequirements[i];
                long currency = Currency.Instance.GetCurrency(ci.ID);
                if (currency < ci.Value)
                {
                    return new CurrencyAmount(ci.ID, ci.Value - currency);
                }
            }
            
            return null;
        }

        /// <summary>
        /// Removes the given item amounts when possible
        /// </summary>
        /// <param name="itemRequirements">The item requirements</param>
        private void UseItems(CurrencyAmount[] itemRequirements)
        {
            //if there are no requirements, continue
            if (itemRequirements == null)
            {
                return;
            }
            //go through the requirements
            for (int i = 0; i < itemRequirements.Length; i++)
            {
                //get the current requirement
                CurrencyAmount ci = itemRequirements[i];
                //spend the needed currency
                Currency.Instance.SpendCurrency(ci.ID, ci.Value, false);
            }
        }
        #endregion
    }
}

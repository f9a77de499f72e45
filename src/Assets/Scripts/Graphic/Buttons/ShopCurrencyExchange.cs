/*
 * A shop button that exchanges one currency amount (ExchangePrice) for another (BoughtCurrency).
 * On the first show, Setup reads the bundle for PlayfabBundleID from the Currency singleton and
 * can overwrite both amounts that were set in the inspector. Each show attaches the click and
 * currency-change listeners, and each hide detaches them. On a click with enough balance it sends
 * the server purchase, dispatches the exchange signal, updates the local balances, logs analytics,
 * plays effects and opens the BoughtCurrency window; otherwise it opens the shop on the Diamonds
 * tab. Both displays refresh after setup, on show, after a click and on any currency change.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Utils;
using DG.Tweening;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using DorlaVia.View.Window.Behaviour;
using System.Collections.Generic;
using Assets.Scripts.Windows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    [RequireComponent(typeof(Button))]
    public class ShopCurrencyExchange : AWindowBehaviour
    {
        /// <summary>
        /// Instance Data
        /// </summary>
        public CurrencyAmount ExchangePrice;
        /// <summary>
        /// Starts with its inspector value. SetUpByBundles replaces it only when the bundle holds
        /// exactly one currency and no items.
        /// </summary>
        public CurrencyAmount BoughtCurrency;

        /// <summary>
        /// Playfab
        /// </summary>
        public string PlayfabBundleID;

        /// <summary>
        /// GUI
        /// </summary>
        public CurrencyDisplay ExchangePriceDisplay;
        public CurrencyDisplay BoughtCurrencyDisplay;

        /// <summary>
        /// Fancy Effects
        /// </summary>
        public OneShotAnimInstantiator AnimInstantiator;

        private Button _button;

        /// <summary>
        /// Stays null until Setup runs with server data, and stays null if the lookup returns
        /// nothing; SetUpByBundles then only logs an error.
        /// </summary>
        private BundleInfo _bundleInfo;

        /// <summary>
        /// Set after the first Setup call whether or not setup succeeded, so a failed setup is
        /// never retried on later shows.
        /// </summary>
        private bool _setupDone;

        internal override void Awake()
        {
            base.Awake();
            // Cached so the click listener can be added and removed on each show and hide;
            // RequireComponent guarantees a Button is present.
            _button = GetComponent<Button>();
        }

        private void Setup()
        {
            // If server data has not loaded yet, the inspector amounts stay in use for the whole
            // lifetime of this component, because _setupDone is set regardless.
            if (Currency.Instance.IsLoadedFromServer)
            {
                if (string.IsNullOrEmpty(PlayfabBundleID))
                {
                    Debug.LogError("Not set playfabID");
                }
                else
                {
                    _bundleInfo = Currency.Instance.GetBundleInfo(PlayfabBundleID);
                    SetUpByBundles();
                }
            }
            else
            {
                Debug.LogError("Not loaded from server");
            }

            // Runs even when setup failed, so the displays then show the inspector amounts.
            UpdateGraphic();
        }

        protected internal override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);

            if (_setupDone == false)
            {
                Setup();
                _setupDone = true;
            }

            if (_button != null)
            {
                // Listeners are added on every show and removed on every hide, so show and hide
                // must alternate to avoid adding the same handler twice.
                _button.onClick.AddListener(OnButtonClicked);
            }

            Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChanged);

            UpdateGraphic();
        }

        protected internal override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);
            if (_button != null)
            {
                _button.onClick.RemoveListener(OnButtonClicked);
            }
            // The null check lets hide run even when the Currency singleton is no longer present.
            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChanged);
            }
        }

        private void OnButtonClicked()
        {
            if (string.IsNullOrEmpty(PlayfabBundleID))
            {
                Debug.LogError("Missing PlayfabBundleID! Purchase ignored");
                return;
            }

            var currency = Currency.Instance;

            // Checks the local balance only, and the comparison is inclusive. For example, a price
            // of 50 against a balance of 50 goes through and leaves 0.
            if (currency.GetCurrency(ExchangePrice.ID) >= ExchangePrice.Value)
            {
                /// Buy by server
                PlayfabManager.Instance.PurchaseItem(PlayfabBundleID, (int)ExchangePrice.Value, "DM");
                // The local add and spend follow directly after the server request within the same
                // click, so the displays show the exchange at once.
                PlayfabManager.Instance.OnCurrencyExchanged.Dispatch(BoughtCurrency, ExchangePrice);

                currency.AddCurrencyLocal(BoughtCurrency);
                currency.SpendCurrencyLocal(ExchangePrice);

                FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ShopVC, PlayfabBundleID,
                    ExchangePrice.ID, ExchangePrice.Value);

                if (AnimInstantiator != null)
                {
                    AnimInstantiator.CreateOneShotAnim();
                }
                
                SoundManager.PlaySFX(SoundModel.Instance.Coins);
                
                //Open window
                WindowManager.Instance.OpenWindow(WindowID.BoughtCurrency, WindowManager.GetParentWindowDetail(gameObject), new List<CurrencyAmount>() {BoughtCurrency});
            }
            else
            {
                // With too little balance nothing is bought or spent, and the player is sent to
                // the Diamonds tab instead.
                WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
            }

            // Runs after either branch, so the displays match the current amounts.
            UpdateGraphic();
        }

        /// <summary>
        /// Listen to currency change and update graphic if changed
        /// </summary>
        /// <param name="currencyID"></param>
        /// <param name="amount"></param>
        /// <param name="difference"></param>
        /// <param name="position"></param>
        private void OnCurrencyChanged(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            // Any currency change, whatever its ID, causes a refresh; the arguments are ignored.
            UpdateGraphic();
        }

        private void UpdateGraphic()
        {
            if (ExchangePriceDisplay != null)
            {
                ExchangePriceDisplay.SetCurrency(ExchangePrice);
            }

            if (BoughtCurrencyDisplay != null)
            {
                BoughtCurrencyDisplay.SetCurrency(BoughtCurrency);
            }
        }

        private void SetUpByBundles()
        {
            if (_bundleInfo == null)
            {
                Debug.LogError("Not load bundles");
                return;
            }

            // Only a bundle with exactly one currency and no items is accepted as the bought
            // amount. An item-only bundle and any other mix log an error and keep the inspector
            // value.
            if (_bundleInfo.ContentCurrencies.Count == 1 && _bundleInfo.ContentItems.Count == 0)
            {
                BoughtCurrency = _bundleInfo.ContentCurrencies[0];
            }
            else if (_bundleInfo.ContentItems.Count == 1 && _bundleInfo.ContentCurrencies.Count == 0)
            {
                Debug.LogError("Shop bundle try set items for bought ");
            }
            else
            {
                var errorLog = " Try add multiple curenties to shop: ";
                foreach (var item in _bundleInfo.ContentCurrencies)
                {
                    errorLog += item.ID.ToString() + ", ";
                }

                foreach (var item in _bundleInfo.ContentItems)
                {
                    errorLog += item.Key + ", ";
                }

                Debug.LogError(errorLog);
            }

            // Zero prices or several prices both log the listed IDs and keep the inspector price.
            if (_bundleInfo.VirtualPrices.Count == 1)
            {
                ExchangePrice = _bundleInfo.VirtualPrices[0];
            }
            else
            {
                var errorLog = " Try add multiple curenties price to shop: ";
                foreach (var item in _bundleInfo.VirtualPrices)
                {
                    errorLog += item.ID.ToString() + ", ";
                }

                Debug.LogError(errorLog);
            }
        }
    }
}

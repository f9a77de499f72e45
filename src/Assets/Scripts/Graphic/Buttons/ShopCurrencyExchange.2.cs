using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Singletons;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows;

namespace Assets.Scripts.Graphic.Buttons
{
    /// <summary>
    /// Exchange button that spends ExchangePrice for BoughtCurrency. Both values can be replaced
    /// from the server bundle at Start.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ShopCurrencyExchange : MonoBehaviour
    {
        public CurrencyAmount ExchangePrice;
        public CurrencyAmount BoughtCurrency;
        public CurrencyDisplay ExchangePriceDisplay;
        public CurrencyDisplay BoughtCurrencyDisplay;
        public string PlayfabBundleID;
        public OneShotAnimInstantiator AnimInstantiator;

        Button _button;
        BundleInfo bundleInfo;
        void Awake()
        {
            _button = GetComponent<Button>();
        }

        /// <summary>
        /// Bundle setup runs once, here. If currency is not yet loaded from the server or the ID is
        /// empty, the inspector values stay in use.
        /// </summary>
        void Start()
        {
            if (Currency.Instance.IsLoadedFromServer)
            {
                if (!string.IsNullOrEmpty(PlayfabBundleID))
                {
                    bundleInfo = Currency.Instance.GetBundleInfo(PlayfabBundleID);
                    SetUpByBundles();
                }
                else
                {
                    Debug.LogError("Not set playfabID");
                }
            }
            else
            {
                Debug.LogError("Not loaded from server");
            }

            UpdateGraphic();
        }

        void OnEnable()
        {
            if (_button != null)
                _button.onClick.AddListener(OnButtonClicked);

            Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChanged);

            UpdateGraphic();
        }

        void OnDisable()
        {
            if (_button != null)
                _button.onClick.RemoveListener(OnButtonClicked);

            // Guarded here, unlike in OnEnable, so disabling still works when the Currency
            // singleton is null.
            if (Currency.Instance != null)
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChanged);
        }

        void OnButtonClicked()
        {
            if (string.IsNullOrEmpty(PlayfabBundleID))
            {
                Debug.LogError("Missing PlayfabBundleID! Purchase ignored");
                return;
            }
            Currency currency = Currency.Instance;
            // The check uses the local balance. The purchase request and the local add and spend
            // all happen in this click, without waiting for a server reply.
            if (currency.GetCurrency(ExchangePrice.ID) >= ExchangePrice.Value)
            {
                // The price goes out as an int with the fixed code "DM", whatever ExchangePrice.ID
                // holds.
                PlayfabManager.Instance.PurchaseItem(PlayfabBundleID, (int)ExchangePrice.Value, "DM");
                currency.AddCurrencyLocal(BoughtCurrency);
                currency.SpendCurrencyLocal(ExchangePrice);
                GlobalAnalytics.LogVirtualCurrencySpend("currency_exchange", PlayfabBundleID, "shop", CurrencyUtils.IDToSaveID(ExchangePrice.ID), (int)ExchangePrice.Value);

                if (AnimInstantiator != null)
                {
                    AnimInstantiator.CreateOneShotAnim();
                }
                SoundManager.PlaySFX(SoundModel.Instance.Coins);
                WindowManager.Instance.OpenWindow(WindowID.BoughtCurrencyWindow, WindowManager.GetParentWindowDetail(gameObject), new List<CurrencyAmount>() { BoughtCurrency });
            }
            else
            {
                // If the player cannot afford it, the shop opens on the Diamonds tab instead.
                WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
            }
            UpdateGraphic();
        }

        void OnCurrencyChanged(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            UpdateGraphic();
        }

        void UpdateGraphic()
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

        /// <summary>
        /// BoughtCurrency is set only when the bundle holds exactly one currency and no items.
        /// ExchangePrice is set only when there is exactly one virtual price. Any other shape,
        /// including an empty bundle, logs an error and keeps the current value.
        /// </summary>
        void SetUpByBundles()
        {
            if (bundleInfo == null)
            {
                Debug.LogError("Not load bundles");
                return;
            }
            if (bundleInfo.ContentCurrencies.Count == 1 &&
              bundleInfo.ContentItems.Count == 0)
            {
                BoughtCurrency = bundleInfo.ContentCurrencies[0];
            }
            else if (bundleInfo.ContentItems.Count == 1 &&
              bundleInfo.ContentCurrencies.Count == 0)
            {
                Debug.LogError("Shop bundle try set items for bought ");
            }
            else
            {
                string error = " Try add multiple curenties to shop: ";
                foreach (var cur in bundleInfo.ContentCurrencies)
                {
                    error += cur.ID.ToString() + ", ";
                }
                foreach (var cur in bundleInfo.ContentItems)
                {
                    error += cur.Key + ", ";
                }
                Debug.LogError(error);
            }


            if (bundleInfo.VirtualPrices.Count == 1)
            {
                ExchangePrice = bundleInfo.VirtualPrices[0];
            }
            else
            {
                string error = " Try add multiple curenties price to shop: ";
                foreach (var cur in bundleInfo.VirtualPrices)
                {
                    error += cur.ID.ToString() + ", ";
                }
                Debug.LogError(error);
            }
        }
    }
}

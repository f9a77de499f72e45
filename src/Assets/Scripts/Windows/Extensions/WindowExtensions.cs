/*
 * The menu overlay shared by every screen and window: the currency displays along the top, the
 * piggy bank display and the navigation bar. The focused screen or window says which currencies
 * and whether the piggy bank are shown, and an opened screen whether the navigation bar is. Also
 * opens the shop on a given tab.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Screens;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Windows.Extensions
{
    public class WindowExtensions : MonoBehaviour
    {
        /// <summary>
        /// One currency display of the overlay and the currency it shows.
        /// </summary>
        [Serializable]
        public class OverlayCurrencyDisplay
        {
            public CurrencyID CurrencyID;
            public GameObject Display;
        }

        [Header("Currency Overlay")]
        public List<OverlayCurrencyDisplay> CurrencyDisplays = new List<OverlayCurrencyDisplay>();

        [Header("Piggy Bank")]
        public GameObject PiggyBankDisplay;

        [Header("Navigation")]
        public NavigationBarController NavigationBar;

        /// <summary>
        /// Shows the overlay displays of the given currencies and hides the others; null hides all.
        /// </summary>
        public void SetWindowCurrencies(CurrencyID[] currencies)
        {
            for (int i = 0; i < CurrencyDisplays.Count; i++)
            {
                var entry = CurrencyDisplays[i];
                if (entry == null || entry.Display == null)
                    continue;

                bool show = currencies != null && Array.IndexOf(currencies, entry.CurrencyID) >= 0;
                entry.Display.SetActive(show);
            }
        }

        public void SetPiggyShowState(bool show)
        {
            if (PiggyBankDisplay != null)
            {
                PiggyBankDisplay.SetActive(show);
            }
        }

        /// <summary>
        /// Shows the navigation bar when the active screen asks for it, and moves its selection to
        /// that screen's button.
        /// </summary>
        public void UpdateNavigationButtons()
        {
            if (NavigationBar == null)
                return;

            var screen = Game.ScreenMgr != null ? Game.ScreenMgr.ActiveSceneController as PuppetBaseScreenController : null;
            bool showNavigation = screen != null && screen.ShowNavigation;
            NavigationBar.gameObject.SetActive(showNavigation);
            if (showNavigation)
            {
                NavigationBar.UpdateSelection();
            }
        }

        public void ShowShop(NewShopWindowController.Tab tab)
        {
            ShowShop(null, tab);
        }

        /// <summary>
        /// Opens the shop scrolled to the tab, above the given window or on the root when it is
        /// null.
        /// </summary>
        public void ShowShop(WindowDetail parent, NewShopWindowController.Tab tab)
        {
            if (parent == null)
            {
                Game.WindowMgr.OpenWindowOnRoot(WindowID.Shop, tab);
            }
            else
            {
                Game.WindowMgr.OpenWindow(WindowID.Shop, parent, tab);
            }
        }
    }
}

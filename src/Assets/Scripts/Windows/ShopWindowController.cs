/*
 * Shows one of three shop pages at a time and keeps each tab button's state matched to its page.
 * On opening, the start page comes from a Tab passed as context, or else from DefaultTab. While
 * the window is shown, tab clicks switch pages through SelectTab, and every change goes through
 * SetTabState, which toggles a root object together with its button. The window also stops all
 * game events from reaching its parents and restarts the free-offer timer when the single-reward
 * window reports its event.
 */
using System;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Window controller for the Shop window.
    /// </summary>
    public class ShopWindowController : WindowControllerExtended
    {
        /// <summary>
        /// Each value maps to one root object and one button in SetTabState; a new value needs a
        /// case there and in SelectTab, or both throw.
        /// </summary>
        public enum Tab
        {
            Diamonds,
            Coins,
            Shields,
        }

        [Space(10)]
        public ShopTabButton DiamondTabButton;

        public ShopTabButton CoinTabButton;

        public ShopTabButton ShieldTabButton;

        public GameObject DiamondsRootObject;

        public GameObject CoinsRootObject;

        public GameObject ShieldsRootObject;
        
        /// <summary>
        /// Must be assigned: it is reset without a null check when the single-reward event arrives.
        /// </summary>
        public FreeOfferTimerController FreeOfferTimer;

        [Space(10)]
        public Tab DefaultTab;

        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            //Keep my listeners and don't let parents ever hear who or what has been hitting me
            stopPropagation = true;

            // Only this event ID has an effect; every other event is simply dropped, since
            // propagation is already stopped.
            if (eventID == SingleRewardWindowController.GameEventID)
            {
                FreeOfferTimer.ResetTimer();
            }
        }

        #region Base class overrides

        protected internal override void ShowWindow()
        {
            base.ShowWindow();

            // Button fields are optional, but each subscription must be matched in HideWindow, or
            // a reopened window would run SelectTab once per stale handler.
            if (DiamondTabButton != null)
            {
                DiamondTabButton.OnClickEvent += OnDiamondTabClicked;
            }

            if (CoinTabButton != null)
            {
                CoinTabButton.OnClickEvent += OnCoinTabClicked;
            }

            if (ShieldTabButton != null)
            {
                ShieldTabButton.OnClickEvent += OnShieldTabClicked;
            }
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();

            if (DiamondTabButton != null)
            {
                DiamondTabButton.OnClickEvent -= OnDiamondTabClicked;
            }

            if (CoinTabButton != null)
            {
                CoinTabButton.OnClickEvent -= OnCoinTabClicked;
            }

            if (ShieldTabButton != null)
            {
                ShieldTabButton.OnClickEvent -= OnShieldTabClicked;
            }
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            //Check extra data if we should start on another tab than default
            Tab tabToActivate = DefaultTab;
            // A boxed Tab picks the start page; null or any other type falls back to DefaultTab
            // without error.
            if (context is Tab)
            {
                tabToActivate = (Tab) context;
            }

            //Disable the diamonds tab before selecting the wanted one
            SetTabState(Tab.Diamonds, false);

            //Enable the tab we want
            SelectTab(tabToActivate);
        }

        #endregion

        /// <summary>
        /// Turns the requested page on first and then the other two off, leaving exactly one page
        /// and one active button. For example, SelectTab(Tab.Coins) activates CoinsRootObject, then
        /// deactivates DiamondsRootObject and ShieldsRootObject. A value outside the enum throws
        /// from SetTabState before the switch is reached.
        /// </summary>
        public void SelectTab(Tab tab)
        {
            SetTabState(tab, true);

            switch (tab)
            {
                case Tab.Diamonds:
                    SetTabState(Tab.Coins, false);
                    SetTabState(Tab.Shields, false);
                    break;
                case Tab.Coins:
                    SetTabState(Tab.Diamonds, false);
                    SetTabState(Tab.Shields, false);
                    break;
                case Tab.Shields:
                    SetTabState(Tab.Diamonds, false);
                    SetTabState(Tab.Coins, false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("tab");
            }
        }

        /// <summary>
        /// Root objects are used without a null check and must be assigned, while tab buttons may
        /// be left empty; setting State keeps each button's look matched to its page.
        /// </summary>
        private void SetTabState(Tab tab, bool state)
        {
            switch (tab)
            {
                case Tab.Diamonds:
                    DiamondsRootObject.SetActive(state);

                    if (DiamondTabButton != null)
                    {
                        DiamondTabButton.State = state;
                    }

                    break;
                case Tab.Coins:
                    CoinsRootObject.SetActive(state);

                    if (CoinTabButton != null)
                    {
                        CoinTabButton.State = state;
                    }

                    break;
                case Tab.Shields:
                    ShieldsRootObject.SetActive(state);

                    if (ShieldTabButton != null)
                    {
                        ShieldTabButton.State = state;
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException("tab");
            }
        }

        #region Inspector related methods

        /// <summary>
        /// Named methods, not lambdas, so HideWindow can remove exactly the delegates ShowWindow
        /// added.
        /// </summary>
        private void OnDiamondTabClicked()
        {
            this.SelectTab(Tab.Diamonds);
        }

        private void OnCoinTabClicked()
        {
            this.SelectTab(Tab.Coins);
        }

        private void OnShieldTabClicked()
        {
            this.SelectTab(Tab.Shields);
        }

        #endregion
    } // End of class
} // End of namespace

/*
 * Base screen controller that sets up the shared overlay for its screen. Each time the screen
 * gains focus, it applies its overlay currencies and piggy bank visibility. On opening, it
 * refreshes the navigation buttons.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Windows;
using DorlaVia.View.Screen;
using UnityEngine;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;

namespace Assets.Scripts.Screens
{
    public class PuppetBaseScreenController : BaseScreenController
    {
        [Header("Overlay Settings")]
        public bool ShowNavigation;
        public CurrencyID[] OverlayCurrencies;
        public bool ShowPiggy;

        public override void OnScreenFocusChange(bool hasFocus)
        {
            base.OnScreenFocusChange(hasFocus);
            if (hasFocus)
            {
                Game.WindowExt.SetWindowCurrencies(OverlayCurrencies);
                Game.WindowExt.SetPiggyShowState(ShowPiggy);
            }
        }

        public override void OnScreenOpened()
        {
            base.OnScreenOpened();
            Game.WindowExt.UpdateNavigationButtons();
        }
    }
}

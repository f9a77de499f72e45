/*
 * Asks the player to rate the app. Rating grants the configured currency reward, marks the prompt
 * as done and off, saves the application data, opens the store page and closes. Choosing later
 * only records the current UTC time as the last-shown time and closes. Button listeners follow
 * OnEnable and OnDisable.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class RateAppWindowController : WindowControllerExtended
    {
        [Space(10)]
        public Button RateButton;
        public Button CloseButton;
        public CurrencyAmount Reward;

        private void OnEnable()
        {
            RateButton.onClick.AddListener(OnRateClicked);
            CloseButton.onClick.AddListener(OnLaterClicked);
        }

        private void OnDisable()
        {
            RateButton.onClick.RemoveListener(OnRateClicked);
            CloseButton.onClick.RemoveListener(OnLaterClicked);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
        }

        private void OnRateClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // The reward is given on the click itself.
            Currency.Instance.AddCurrency(Reward);
            GlobalData.ApplicationData.RateAppComplete = true;
            GlobalData.ApplicationData.RateAppOff = true;
            // Both flags are saved before the store page opens.
            GlobalData.ApplicationDS.Save();
            Application.OpenURL("market://details?id=air.com.noxgames.PuppetSoccerChampions");
            CloseWindow();
        }

        private void OnLaterClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Stored as UTC ticks. This path calls no Save, so the value is stored only when the
            // application data is saved later.
            GlobalData.ApplicationData.RateAppLastShown = DateTime.UtcNow.Ticks;
            CloseWindow();
        }
    }
}

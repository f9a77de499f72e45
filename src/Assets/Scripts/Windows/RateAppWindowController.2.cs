/*
 * Runs a rate-the-app prompt. Rating grants the configured Reward, sets the complete and off
 * flags, saves, opens a store URL and closes. Later and Close share one handler that records the
 * current UTC time as the last-shown moment and closes. Both paths log an analytics event with the
 * reward's save ID and amount, and play a click sound.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class RateAppWindowController : PuppetBaseWindowController
    {
        [Space(10)] 
        public Button RateButton;

        public Button LaterButton;
        public Button CloseButton;
        
        public CurrencyAmount Reward;

        #region Unity events
        private void OnEnable()
        {
            RateButton.onClick.AddListener(OnRateClicked);
            LaterButton.onClick.AddListener(OnLaterClicked);
            // The close button reuses the Later handler, so dismissing the window counts as
            // postponing rather than declining.
            CloseButton.onClick.AddListener(OnLaterClicked);
        }

        private void OnDisable()
        {
            RateButton.onClick.RemoveListener(OnRateClicked);
            LaterButton.onClick.RemoveListener(OnLaterClicked);
            CloseButton.onClick.RemoveListener(OnLaterClicked);
        }
        #endregion
        
        #region Puppet Base Window Controller implementation          
        protected internal override void PrepareToOpenWindow(object context)
        {

        }
        #endregion
        
        #region Logic

        private void OnRateClicked()
        {
            // Reward.Value is cast to int for the log, so a fractional amount is truncated.
            GlobalAnalytics.LogRateApp("rate", CurrencyUtils.IDToSaveID(Reward.ID),(int) Reward.Value);
            SoundManager.PlaySFX(Assets.Scripts.Data.SoundModel.Instance.ButtonClick);
            Assets.Scripts.Core.Dough.Currency.Instance.AddCurrency(Reward, true);
            Assets.Scripts.Data.GlobalData.ApplicationData.RateAppComplete = true;
            Assets.Scripts.Data.GlobalData.ApplicationData.RateAppOff = true;
            // Save runs after the currency is added and both flags are set, so all three changes
            // are stored together.
            Assets.Scripts.Data.GlobalData.ApplicationDS.Save();
            Application.OpenURL("market://details?id=com.example.puppetgame");
            CloseWindow();
        }
        
        private void OnLaterClicked()
        {
            GlobalAnalytics.LogRateApp("later", CurrencyUtils.IDToSaveID(Reward.ID),(int) Reward.Value);
            SoundManager.PlaySFX(Assets.Scripts.Data.SoundModel.Instance.ButtonClick);
            // The value is stored as UTC DateTime ticks, in 100-nanosecond units, and this handler
            // does not call Save itself.
            Assets.Scripts.Data.GlobalData.ApplicationData.RateAppLastShown = System.DateTime.UtcNow.Ticks;
            CloseWindow();
        }
        #endregion
    }
}

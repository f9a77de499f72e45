/*
 * Shows a single currency reward that the player can claim as is, or double by watching a rewarded
 * video. PrepareToOpenWindow stores the CurrencyAmount passed as context in _currencyAmount and
 * fills both displays and the main image. Both payout paths read that stored amount, so it must be
 * opened with a context before any button is clicked. The claim button pays the plain amount at
 * once. The video button shows an ad, and only a completed result for this window's location ID
 * pays the doubled amount. Button and ad-result listeners are added in OnEnable and removed in
 * OnDisable.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using DorlaVia.Adverts;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class SingleRewardWindowController : WindowControllerExtended
    {
        [Space(10)]
        public Sprite CoinsMainSprite;
        public Sprite DiamondsMainSprite;

        [Space(5)]
        public static string GameEventID = "IDfreeOffer";

        [Space(5)]
        public Button ClaimButton;
        public Button DoubleRewardButton;
        public Button CloseButton;
        public Image MainImage;

        public CurrencyDisplay CurrencyDisplay;
        public CurrencyDisplay CurrencyDisplayDouble;

        /// <summary>
        /// Set only by PrepareToOpenWindow. OnVideoCompleted reads it later to build the doubled
        /// reward, so it must still hold the amount shown.
        /// </summary>
        private CurrencyAmount _currencyAmount;
        /// <summary>
        /// Passed to the ad manager when showing the video and compared in OnVideoCompleted, so
        /// results for videos started elsewhere are ignored.
        /// </summary>
        private const string FreeOfferVideoID = "freeOffer";

        private void OnEnable()
        {
            ClaimButton.onClick.AddListener(OnClick);
            CloseButton.onClick.AddListener(OnCloseClicked);

            if (DoubleRewardButton != null)
            {
                DoubleRewardButton.onClick.AddListener(OnVideoClicked);

                // The ad-result subscription exists only when the double button is assigned and
                // the ad manager exists; OnDisable removes it under the same two checks.
                if (AAdsManager.Instance != null)
                    AAdsManager.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
            }
        }


        private void OnDisable()
        {
            ClaimButton.onClick.RemoveListener(OnClick);
            CloseButton.onClick.RemoveListener(OnCloseClicked);

            if (DoubleRewardButton != null)
            {
                DoubleRewardButton.onClick.RemoveListener(OnVideoClicked);

                if (AAdsManager.Instance != null)
                    AAdsManager.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
            }
        }

        protected override internal void PrepareToOpenWindow(object context)
        {
            // The cast throws InvalidCastException if the context is not a CurrencyAmount; a null
            // context leaves the field null and skips all display setup.
            _currencyAmount = (CurrencyAmount) context;

            if (_currencyAmount != null)
            {
                if (CurrencyDisplay != null)
                {
                    CurrencyDisplay.SetCurrency(_currencyAmount);
                }

                if (CurrencyDisplayDouble != null)
                {
                    // The double display gets the same currency ID with twice the value, e.g. 50
                    // coins shows as 100 coins.
                    CurrencyDisplayDouble.SetCurrency(_currencyAmount.ID, _currencyAmount.Value * 2);
                }

                if (MainImage != null)
                {
                    // Only coins and diamonds change the sprite; any other currency ID leaves the
                    // image as it was.
                    if (_currencyAmount.ID == CurrencyID.Coins)
                    {
                        MainImage.sprite = CoinsMainSprite;
                    }
                    else if (_currencyAmount.ID == CurrencyID.Diamonds)
                    {
                        MainImage.sprite = DiamondsMainSprite;
                    }
                }                
            }
        }

        private void OnClick()
        {
            Currency.Instance.AddCurrency(_currencyAmount, true);

            SendGameEvent(GameEventID, true);

            CloseWindow();
        }

        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(Data.SoundModel.Instance.ButtonClick);

            // If no video is ready, the click only plays the sound and the window stays open.
            if (AAdsManager.Instance.IsRewardedVideoReady == true)
            {
                PlayfabManager.Instance.PreventNextResyncOnUnpause();

                AAdsManager.Instance.ShowRewardedVideoIfReady(FreeOfferVideoID);
                FirebaseManager.LogVideoAdClick(FirebaseManager.VideoAdWatchContext.FreeCoinsDouble);
            }
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // A result for another location, or a video not watched to the end, pays nothing and
            // leaves the window open.
            if (locationID == FreeOfferVideoID)
            {
                if (completed == true)
                {
                    FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.FreeCoinsDouble);

                    // Builds a new amount rather than changing _currencyAmount, e.g. 50 coins
                    // becomes 100 coins of the same ID.
                    CurrencyAmount currencyAmount = new CurrencyAmount(_currencyAmount.ID, _currencyAmount.Value * 2);

                    Currency.Instance.AddCurrency(currencyAmount, true);

                    SendGameEvent(GameEventID, true);

                    CloseWindow();
                }
            }
        }

        private void OnCloseClicked()
        {
            CloseWindow();
        }
    }
}

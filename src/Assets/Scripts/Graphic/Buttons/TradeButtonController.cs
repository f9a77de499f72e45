/*
 * A trade button for the highlighted character, hat or accessory. Each highlight change stores the
 * matching trade action and recomputes the state from _lastChangedCard: locked, available, or not
 * enough cards with an owned/required counter. A click runs the base behaviour and then opens
 * TradeWindowDef on the root, passing the highlighted item's ID.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class TradeButtonController : ButtonStateController
    {
        public ButtonStateDef StateTradingLocked;
        public ButtonStateDef StateNotEnoughCards;
        public ButtonStateDef StateAvailable;
        public TextMeshProUGUI NumOfCardsReqText;

        public WindowDefinition TradeWindowDef;

        /// <summary>
        /// Stays null until the first highlight change, so a click before that runs only the base
        /// behaviour.
        /// </summary>
        private System.Action _doOnClick = null;
        protected override void OnHighlightedCardChanged(CharacterCard character)
        {
            _doOnClick = TradeCharacter;
            UpdateButtonState();
        }

        protected override void OnHighlightedHatChanged(HatCard hat)
        {
            _doOnClick = TradeHat;
            UpdateButtonState();
        }

        protected override void OnHighlightedAccessoryChanged(AccessoryCard accessory)
        {
            _doOnClick = TradeAccessory;
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            // The locked state takes priority: it applies when trading is locked overall, when the
            // card is not unlocked or when its data is not complete, and the readiness check runs
            // only after that.
            if (!CardUpgradeConstants.IsTradingUnlocked() || !_lastChangedCard.Unlocked || !_lastChangedCard.IData.Complete)
            {
                SetState(StateTradingLocked);
            }
            else if (CardUpgradeConstants.IsReadyToTrade(_lastChangedCard))
            {
                SetState(StateAvailable);
            }
            else
            {
                SetState(StateNotEnoughCards);
                if (NumOfCardsReqText != null)
                {
                    // Shows owned over required, for example "3/10" when 3 cards are owned and the
                    // trade price for the card's rarity is 10.
                    NumOfCardsReqText.text = string.Format("{0}/{1}", _lastChangedCard.IData.NumOfCardsOwned, CardUpgradeConstants.GetTradeCardPrice(_lastChangedCard.IDefinition.Rarity));
                }
            }
        }

        protected override void ResetToDefaultState()
        {
            // Hides the locked state's objects and then shows the Available state as the default.
            SetStateGameObjectsActive(StateTradingLocked, false);
            SetState(StateAvailable);
        }

        protected override void OnButtonClicked()
        {
            base.OnButtonClicked();

            // The base click handling runs first, then the trade action chosen by the last
            // highlight change.
            _doOnClick?.Invoke();
        }

        private void TradeCharacter()
        {
            WindowManager.Instance.OpenWindowOnRoot(TradeWindowDef, _currentCard.ID);
        }

        private void TradeHat()
        {
            WindowManager.Instance.OpenWindowOnRoot(TradeWindowDef, _currentHat.ID);
        }

        private void TradeAccessory()
        {
            WindowManager.Instance.OpenWindowOnRoot(TradeWindowDef, _currentAccessory.ID);
        }
    }
}

/*
 * Drives a trade button through three states: trading locked, not enough cards, and available.
 * Each highlight callback for a character, hat or accessory records which trade action a click
 * should run, then re-evaluates the state from _lastChangedCard rather than from the callback's
 * argument. A click runs the base click handling first and then that action, which opens
 * TradeWindowDef on the window root with the highlighted item's ID. Until a highlight callback has
 * run, _doOnClick is null and a click does only the base handling.
 */
using System;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using DorlaVia.View.Window;
using Random = System.Random;

namespace Assets.Scripts.Graphic.Buttons
{
    public class TradeButtonController : ButtonStateController
    {
        public ButtonStateDef StateTradingLocked;   // can't trade if you haven't unlocked the character
        public ButtonStateDef StateNotEnoughCards;  // has character but not enough card to trade
        public ButtonStateDef StateAvailable;

        /// <summary>
        /// Optional counter label, written only in the not-enough-cards state; in the other states
        /// it keeps whatever text it last had.
        /// </summary>
        public TextMeshProUGUI NumOfCardsReqText;

        public WindowDefinition TradeWindowDef;

        /// <summary>
        /// Trade action chosen by the most recent highlight callback; it decides which of
        /// _currentCard, _currentHat or _currentAccessory supplies the ID on click.
        /// </summary>
        Action _doOnClick;

        protected override void OnHighlightedCardChanged(CharacterCard character)
        {
            // Only the action is picked from the card kind; the state below is computed the same
            // way for all three kinds.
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
            // Trading needs the feature unlocked, the card unlocked and complete, and a rarity
            // below Legendary; anything else shows the locked state.
            if (!CardUpgradeConstants.IsTradingUnlocked() || !_lastChangedCard.Unlocked ||
                !_lastChangedCard.IData.Complete || _lastChangedCard.IDefinition.Rarity >= Objects.LeveledCards.Presets.RarityTag.Legendary)
            {
                SetState(StateTradingLocked);
                return;
            }

            // Reached only when every lock condition passed, so IsReadyToTrade alone decides
            // between available and not enough cards.
            if (CardUpgradeConstants.IsReadyToTrade(_lastChangedCard))
            {
                SetState(StateAvailable);
                return;
            }

            // The state is set before the counter text is written, and the text is updated only on
            // this path.
            SetState(StateNotEnoughCards);

            if (NumOfCardsReqText != null)
            {
                // Shows owned cards over the trade price for the card's rarity; for example, 4
                // owned and a price of 10 gives "4/10".
                NumOfCardsReqText.text =
                    $"{_lastChangedCard.IData.NumOfCardsOwned}/{CardUpgradeConstants.GetTradeCardPrice(_lastChangedCard.IDefinition.Rarity)}";
            }
        }

        /// <summary>
        /// Only the locked state's objects are hidden here before switching to the available state.
        /// </summary>
        protected override void ResetToDefaultState()
        {
            SetStateGameObjectsActive(StateTradingLocked, false);

            SetState(StateAvailable);
        }

        protected override void OnButtonClicked()
        {
            // Base click handling runs before the trade window opens.
            base.OnButtonClicked();

            if (_doOnClick != null)
            {
                _doOnClick.Invoke();
            }
        }

        private void TradeCharacter()
        {
            // The window receives the card ID as its open argument; the same window definition
            // serves all three card kinds.
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(TradeWindowDef, _currentCard.ID);
        }

        private void TradeHat()
        {
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(TradeWindowDef, _currentHat.ID);
        }

        private void TradeAccessory()
        {
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(TradeWindowDef, _currentAccessory.ID);
        }
    }
}

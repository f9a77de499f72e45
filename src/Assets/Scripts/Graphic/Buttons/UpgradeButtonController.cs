/*
 * An upgrade and unlock button for the highlighted card. Each highlight change shows or hides the
 * button, picks one of five states and shows the coin price for the next level. A click with
 * enough coins logs analytics, spends the coins locally, requests the server upgrade, updates
 * stats, raises the level and consumes cards. It then grants XP after the upgrade window for
 * characters, or at once for other cards, and recomputes the state when the detail animation ends.
 * With too few coins it opens the shop on the Coins tab.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class UpgradeButtonController : ButtonStateController
    {
        public ButtonStateDef StateLocked;
        public ButtonStateDef StateReadyToUnlock;
        public ButtonStateDef StateNeedMoreCards;
        public ButtonStateDef StateMaxLevel;
        public ButtonStateDef StateUpgradeReady;

        public CardDetailController CardDetail;

        public CurrencyDisplay UpgradePrice;
        public CurrencyDisplay UnlockPrice;

        public ProfileDisplay Profile;

        public void TutorialCallbackClickUpgradeButton(WindowReturnData windowReturnData)
        {
            // Marks the three album tutorial flags as completed and saves them before taking the
            // same click path a player would.
            GlobalData.HintsData.TutorialCompleted(new System.Collections.Generic.List<string>(){
                "AlbumTutorial1Played", "AlbumTutorial2Played", "AlbumTutorial3Played"  });
            GlobalData.HintsData.Save();
            OnButtonClicked();
        }

        private void UpdateButtonState(ICard card)
        {
            // Hides the button for the "Undefined" card, but the state and price logic below still
            // runs.
            gameObject.SetActive(!card.StringID.Equals("Undefined"));

            bool cardUnlocked = card.Unlocked;

            bool gameEntityOwned = card.IData.Owned;
            bool isUpgradable = CardUpgradeConstants.IsUpgradable(card);

            bool isReadyToUpgrade = CardUpgradeConstants.IsReadyToUpgrade(card);

            // The card is ready only when it is owned, can still be upgraded and meets the
            // readiness check.
            bool upgradeReady = (gameEntityOwned && isUpgradable && isReadyToUpgrade);

            // A level below 1 selects the unlock pair of states: level 0 shows ReadyToUnlock when
            // the card is ready, and Locked otherwise.
            bool isCardInfoLocked = card.IData.Level < 1;

            if (isCardInfoLocked)
            {
                SetState(upgradeReady ? StateReadyToUnlock : StateLocked);
            }
            else
            {
                if (upgradeReady)
                {
                    SetState(StateUpgradeReady);
                }
                else if (isUpgradable)
                {
                    SetState(StateNeedMoreCards);
                }
                else
                {
                    SetState(StateMaxLevel);
                }
            }

            // A price is written only when the card is unlocked and ready. It is the coin price
            // for Level+1, so a level 0 card shows its level 1 price on UnlockPrice.
            if (cardUnlocked && isReadyToUpgrade)
            {
                int upgradePrice = CardUpgradeConstants.GetUpgradeCoinPrice(_lastChangedCard, card.IData.Level + 1);
                if (isCardInfoLocked)
                {
                    if (UnlockPrice != null)
                    {
                        UnlockPrice.SetCurrency(upgradePrice);
                    }
                }
                else
                {
                    if (UpgradePrice != null)
                    {
                        UpgradePrice.SetCurrency(upgradePrice);
                    }
                }
            }
        }

        protected override void OnHighlightedCardChanged(CharacterCard card)
        {
            UpdateButtonState(card);
        }
        protected override void OnHighlightedHatChanged(HatCard hat)
        {
            UpdateButtonState(hat);
        }
        protected override void OnHighlightedAccessoryChanged(AccessoryCard accessory)
        {
            UpdateButtonState(accessory);
        }

        protected override void ResetToDefaultState()
        {
            // Hides the objects of all five states first, so that only Locked is visible after the
            // reset.
            ButtonStateDef[] allDefinitions = { StateLocked, StateReadyToUnlock, StateNeedMoreCards, StateMaxLevel, StateUpgradeReady };

            foreach (var v in allDefinitions)
            {
                SetStateGameObjectsActive(v, false);
            }

            SetState(StateLocked);
        }

        public static string UpgradePropagationEventName = "CardUpgraded";

        protected override void OnButtonClicked()
        {
            ICard currentCard = _lastChangedCard;


            // Price and card cost are computed from the level before the increment below. For
            // example, a level 2 card is charged the price and cards for level 3.
            int upgradePrice = CardUpgradeConstants.GetUpgradeCoinPrice(currentCard, currentCard.IData.Level + 1);
            int neededCardsForUpgrade = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(currentCard.IData.Level + 1);
            // The coin check is inclusive: exactly enough coins is accepted.
            if (Currency.Instance.Coins >= upgradePrice)
            {
                if (currentCard != null)
                {
                    // The analytics use Level+1 because the level has not been raised yet at this
                    // point.
                    FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.PlayerUpgrade, "upgrade_" + currentCard.StringID, CurrencyID.Coins, upgradePrice);
                    FirebaseManager.LogCardUpgrade(currentCard.StringID, currentCard.IData.Level + 1);
                    FirebaseManager.LogUpgradeCard(upgradePrice);

                    // Coins are spent locally before the server request in the same step.
                    Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, upgradePrice);
                    PlayfabManager.Instance.UpgradeCardOnServer(currentCard, upgradePrice);
                    GlobalData.StatsData.CardUpgraded += 1;
                    GlobalData.StatsDS.Save();

                    // For example, level 2 becomes 3, and NumOfCardsOwned drops by the number of
                    // cards needed for level 3.
                    currentCard.IData.Level += 1;
                    currentCard.IData.NumOfCardsOwned -= neededCardsForUpgrade;

                    var card = currentCard as CharacterCard;
                    if (card != null)
                    {
                        // For a character, XP is granted when the upgrade window closes. Hats and
                        // accessories get it immediately through the direct call below.
                        WindowManager.Instance.OpenWindowOnRoot(WindowID.PlayerUpgraded, card.ID, OnUpgradeAnimWindowClosed);
                    }
                    else
                    {
                        OnUpgradeAnimWindowClosed(null);
                    }

                    var animationTime = CardDetail.PlayUpgradeEndAnimation();

                    /// Immediate update of graphic with interactable flag
                    Button.interactable = false;
                    // The button stays non-interactable until the state is recomputed after the
                    // animation time returned by CardDetail.
                    StartCoroutine(WaitAndRefreshUpgradeButtonState(animationTime));
                    SoundManager.PlaySFX(SoundModel.Instance.PlayerUpgradeComplete);
                }
            }
            else
            {
                /// Open Shop window
                WindowExt.ShowShop(WindowManager.GetParentWindowDetail(gameObject), NewShopWindowController.Tab.Coins);
            }
        }

        /// <summary>
        /// Wait for the given time and refresh the button state
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator WaitAndRefreshUpgradeButtonState(float time)
        {
            // Uses real time, so the wait is unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(time);
            UpdateButtonState(_lastChangedCard);
        }

        private void OnUpgradeAnimWindowClosed(WindowReturnData windowReturnData)
        {
            // Reads the level after the increment, so the XP is for the level just reached.
            Profile.AddXP(CardUpgradeConstants.GetXPFromUpgrade(_lastChangedCard.IDefinition.Rarity, _lastChangedCard.IData.Level), transform.position);
        }
    }
}

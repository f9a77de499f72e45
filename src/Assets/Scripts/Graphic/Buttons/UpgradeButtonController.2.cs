/*
 * Drives the album's upgrade button across five states: locked, ready to unlock, need more cards,
 * max level and upgrade ready. The state comes from the card's level, ownership and
 * CardUpgradeConstants checks, and the next level's coin price is shown. A click with enough coins
 * logs analytics, tells the PlayFab server, counts the upgrade in stats, raises the level locally
 * and removes the consumed cards. Character cards then open the PlayerUpgraded window and finish
 * when it closes, while hats and accessories finish at once; finishing adds profile XP and spends
 * the coins locally. Without enough coins, the shop opens on its coins tab.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using System.Collections;
using System.Collections.Generic;
using static Assets.Scripts.Core.Game;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class UpgradeButtonController : ButtonStateController
    {
        public ButtonStateDef StateLocked;          // means ""Unlock"" prompt is displayed
        public ButtonStateDef StateReadyToUnlock;   // instead of displaying ""Unlock"", display ""Ascend"" -- player has enough cards to unlock level 1 of the card
        public ButtonStateDef StateNeedMoreCards;   // not enough cards to level up
        public ButtonStateDef StateMaxLevel;
        public ButtonStateDef StateUpgradeReady;    // means ""Level up"" is displayed

        public CardDetailController CardDetail;

        public CurrencyDisplay UpgradePrice;
        public CurrencyDisplay UnlockPrice;

        public static string UpgradePropagationEventName = "CardUpgraded";

        public ProfileDisplay Profile;

        public GameObject TutorialArrow;
        public ConfirmationWindowSetup SelectPlayerQuestionSetup;
        public ConfirmationWindowSetup SelectHatQuestionSetup;
        public ConfirmationWindowSetup SelectAccessoryQuestionSetup;

        /// <summary>
        /// Marks the three album tutorial steps completed and saves them, then performs the same
        /// upgrade a normal click would.
        /// </summary>
        public void TutorialCallbackClickUpgradeButton(WindowReturnData windowReturnData)
        {
            // The player upgrade tutorial is finite, no need to ask for the player's answer if he/she wants to see it again
            // Saving record that the tutorial is completed.
            GlobalData.HintsData.TutorialCompleted(new List<string>()
            {
                "AlbumTutorial1Played",
                "AlbumTutorial2Played",
                "AlbumTutorial3Played"
            });
            GlobalData.HintsData.Save();
            OnButtonClicked();
        }

        // From here is Button state update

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

        private void UpdateButtonState(ICard card)
        {
            // Hides the whole button for an unlocked card that has a video cost but is not ready
            // to upgrade, and also for the card whose StringID is "Undefined".
            bool tutorialUpgradeHidden = card.Unlocked && card.IDefinition.VideoCost > 0 && !CardUpgradeConstants.IsReadyToUpgrade(card);
            gameObject.SetActive(!card.StringID.Equals("Undefined") && !tutorialUpgradeHidden);

            bool isUnlocked = card.Unlocked;
            bool isOwned = card.IData.Owned;
            bool isUpgradable = CardUpgradeConstants.IsUpgradable(card);
            // Despite its name, canTrade holds the IsReadyToUpgrade result and also gates the
            // price display below.
            bool canTrade = CardUpgradeConstants.IsReadyToUpgrade(card);
            bool readyToLevel = isOwned && isUpgradable && canTrade;
            // Locked means level below 1, judged from the level alone and independent of
            // card.Unlocked.
            bool isLocked = card.IData.Level < 1;

            // For example, a level 0 card that is owned, upgradable and ready shows
            // StateReadyToUnlock, and a level 3 card that is not upgradable shows StateMaxLevel.
            if (isLocked)
            {
                if (readyToLevel)
                {
                    SetState(StateReadyToUnlock);
                    // The tutorial arrow is hidden only while tutorial 9 has not played; nothing
                    // here shows it again.
                    if (!GlobalData.HintsData.AlbumTutorial9Played)
                    {
                        TutorialArrow.SetActive(false);
                    }
                }
                else
                {
                    SetState(StateLocked);
                }
            }
            else
            {
                if (readyToLevel)
                {
                    SetState(StateUpgradeReady);
                    if (!GlobalData.HintsData.AlbumTutorial9Played)
                    {
                        TutorialArrow.SetActive(false);
                    }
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

            // The price is for level + 1 (a level 2 card shows the level 3 price) and goes to
            // UnlockPrice while the card is below level 1, otherwise to UpgradePrice.
            if (isUnlocked && canTrade)
            {
                int upgradePriceInCoin = CardUpgradeConstants.GetUpgradeCoinPrice(_lastChangedCard, card.IData.Level + 1);

                if (isLocked)
                {
                    if (UnlockPrice != null)
                    {
                        UnlockPrice.SetCurrency(upgradePriceInCoin);
                    }
                }
                else
                {
                    if (UpgradePrice != null)
                    {
                        UpgradePrice.SetCurrency(upgradePriceInCoin);
                    }
                }
            }
        }

        protected override void ResetToDefaultState()
        {
            SetStateGameObjectsActive(StateLocked, false);
            SetStateGameObjectsActive(StateReadyToUnlock, false);
            SetStateGameObjectsActive(StateNeedMoreCards, false);
            SetStateGameObjectsActive(StateMaxLevel, false);
            SetStateGameObjectsActive(StateUpgradeReady, false);

            // All five state objects are hidden first, so only the locked state remains visible.
            SetState(StateLocked);
        }

        protected override void OnButtonClicked()
        {
            ICard cardToUpgrade = _lastChangedCard;

            // Cost and needed cards are read before the level is raised, because both depend on
            // the current level.
            int cost = CardUpgradeConstants.GetUpgradeCoinPrice(cardToUpgrade, cardToUpgrade.IData.Level + 1);
            int neededCards = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(cardToUpgrade);

            // Coins are only compared here; they are deducted later, in DoAfterUpgradeFinished.
            if (Currency.Instance.Coins >= cost)
            {
                if (cardToUpgrade != null)
                {
                    FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.PlayerUpgrade, "upgrade_" + cardToUpgrade.StringID, CurrencyID.Coins, cost);
                    // Analytics report level + 1, since the increment happens below.
                    FirebaseManager.LogCardUpgrade(cardToUpgrade.StringID, cardToUpgrade.IData.Level + 1);
                    FirebaseManager.LogUpgradeCard(cost);
                    Singleton<PlayfabManager>.Instance.UpgradeCardOnServer(cardToUpgrade, cost);
                    GlobalData.StatsData.CardUpgraded++;
                    GlobalData.StatsDS.Save();
                    cardToUpgrade.IData.Level++;
                    // For example, 12 owned and 10 needed leaves 2 cards and raises the level from
                    // 1 to 2.
                    cardToUpgrade.IData.NumOfCardsOwned -= neededCards;

                    // Characters defer XP and coin spending until the PlayerUpgraded window
                    // closes; other cards finish immediately.
                    if (cardToUpgrade is CharacterCard)
                    {
                        var card = (CharacterCard) cardToUpgrade;

                        Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PlayerUpgraded, card.ID,
                            returnData => OnUpgradeAnimWindowClosed(returnData, cardToUpgrade, cost));
                    }
                    else
                    {
                        OnUpgradeAnimWindowClosed(null, cardToUpgrade, cost);
                    }

                    // The end animation's length sets how long the button stays non-interactable
                    // before its state is recomputed.
                    float upgradeEndAnimationTime = CardDetail.PlayUpgradeEndAnimation();
                    Button.interactable = false;
                    StartCoroutine(WaitAndRefreshUpgradeButtonState(upgradeEndAnimationTime));
                    SoundManager.PlaySFX(SoundModel.Instance.PlayerUpgradeComplete);
                }
            }
            else
            {
                // The shop opens through the window that contains this button.
                WindowManager.GetParentWindowDetail(gameObject).ShowShop(NewShopWindowController.Tab.Coins);
            }
        }

        private IEnumerator WaitAndRefreshUpgradeButtonState(float time)
        {
            // Real-time wait, so a changed Time.timeScale does not stretch or shorten the delay.
            yield return new WaitForSecondsRealtime(time);
            UpdateButtonState(_lastChangedCard);
        }

        private void OnUpgradeAnimWindowClosed(WindowReturnData windowReturnData, ICard upgradedCard, int coinPrice)
        {
            DoAfterUpgradeFinished(upgradedCard, coinPrice);
        }

        private void DoAfterUpgradeFinished(ICard upgradedCard, int coinPrice)
        {
            // XP uses the card's rarity and its already raised level, so going from 1 to 2 awards
            // the XP for level 2.
            Profile.AddXP(CardUpgradeConstants.GetXPFromUpgrade(upgradedCard.IDefinition.Rarity, upgradedCard.IData.Level),
                this.transform.position);

            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, coinPrice);
        }
    }
}

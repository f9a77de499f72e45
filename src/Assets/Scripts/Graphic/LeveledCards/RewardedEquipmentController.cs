/*
 * Fills one hat or accessory reward card. The non-generic LinkCard overloads route an ID through a
 * typeof dispatch into the four-parameter generic LinkCard, which stores the ID boxed with its
 * Type, caches the card as an ICard and calls UpdateView. UpdateView uses the stored Type to
 * choose which artwork image to show, then paints rarity background, ribbon colour, "new" ribbon,
 * bonus stat, rarity label and the Animator's Rarity value. SetNumOfRewardedCards must precede
 * SetProgressBar, which reads the cached ICard.
 */
using System;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Data.Character;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class RewardedEquipmentController : MonoBehaviour, ICardLinkable<HatID>, ICardLinkable<AccessoryID>, IRewardedCardHideDetails, IHasCardProgressBar, ISetNumOfRewardedCards
    {
        public RewardedEquipmentView View;

        /// <summary>
        /// Type of the boxed LinkedEquipmentID; UpdateView compares it with HatID and AccessoryID
        /// to decide which image is active.
        /// </summary>
        public Type LinkedEquipmentIDType;
        public object LinkedEquipmentID;
        public Animator Animator;
        private int _numOfRewardedCards;
        /// <summary>
        /// Kept as the non-generic ICard so SetProgressBar can read level and owned count without
        /// the card's generic types.
        /// </summary>
        private ICard _linkedCard;

        private readonly int _animatorHashRarity = Animator.StringToHash("Rarity");

        public bool Interactable
        {
            get
            {
                return View != null && View.InfoButton != null && View.InfoButton.enabled;
            }
            set
            {
                if (View != null && View.InfoButton != null)
                {
                    View.InfoButton.enabled = value;
                }
            }
        }

        public void LinkCard(HatID hatID)
        {
            LinkCard<HatID>(hatID);
        }

        public void LinkCard(AccessoryID accessoryID)
        {
            LinkCard<AccessoryID>(accessoryID);
        }

        /// <summary>
        /// The unconstrained TID is converted through Convert.ToInt32 and cast to the concrete
        /// enum, so the same numeric value reaches the typed overload. Any other TID is ignored.
        /// </summary>
        public void LinkCard<TID>(TID equipmentID)
        {

            if (typeof(TID) == typeof(HatID))
            {
                LinkCard<HatID, HatDefinition, HatCardData, HatCard>((HatID)Convert.ToInt32(equipmentID));
            }
            else if (typeof(TID) == typeof(AccessoryID))
            {
                LinkCard<AccessoryID, AccessoryDefinition, AccessoryCardData, AccessoryCard>((AccessoryID)Convert.ToInt32(equipmentID));
            }
        }

        /// <summary>
        /// An ID equal to default(TID) is ignored and leaves the previous link in place. ID and
        /// Type are set before UpdateView because it reads both.
        /// </summary>
        public void LinkCard<TID, TDef, TData, TCard>(TID equipmentID) where TDef : ABaseEquipmentDefinition<TID, TDef> where TData : ABaseCardData<TID, TData>, new() where TCard : ABaseCard<TID, TDef, TData, TCard>, new()
        {
            if (equipmentID.Equals(default(TID))) return;

            UnlinkEquipment();

            LinkedEquipmentID = equipmentID;
            LinkedEquipmentIDType = typeof(TID);

            var card = ABaseCard<TID, TDef, TData, TCard>.GetCachedCard(equipmentID);
            _linkedCard = card;

            UpdateView(card);
        }

        /// <summary>
        /// Re-links with the stored boxed ID, refreshing the cached card and the view; a null ID
        /// does nothing.
        /// </summary>
        public void LinkSelf()
        {
            if (LinkedEquipmentID is HatID hatID)
                LinkCard(hatID);
            else if (LinkedEquipmentID is AccessoryID accessoryID)
                LinkCard(accessoryID);
        }

        public void UnlinkEquipment()
        {
                // Only the ID is cleared; LinkedEquipmentIDType and _linkedCard keep their values
                // until the next link.
                LinkedEquipmentID = null;
        }

        /// <summary>
        /// Stores the count read by SetProgressBar and shows it, e.g. 2 as "+2x".
        /// </summary>
        public void SetNumOfRewardedCards(int numOfRewradedCards)
        {
            _numOfRewardedCards = numOfRewradedCards;
            if (View.RewardedCardCount != null)
            {
                View.RewardedCardCount.text = "+" + _numOfRewardedCards + "x";
            }
        }

        /// <summary>
        /// Same rule as the character card: level 0 with 1 owned and 3 rewarded gives
        /// SetupProgressBar(4, GetNeededCardsForLevelUpgrade(1), true); a non-upgradable card at
        /// level 1 or above gets a full bar.
        /// </summary>
        public void SetProgressBar()
        {
            if (View.ProgressBar != null)
            {
                var card = _linkedCard;

                if (card != null)
                {
                    if (CardUpgradeConstants.IsUpgradable(card) || card.IData.Level < 1)
                    {
                        int cardsOwned = card.IData.NumOfCardsOwned + _numOfRewardedCards;
                        var targetLevel = card.IData.Level + 1;
                        int cardsToNextLevel = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(targetLevel);

                        View.ProgressBar.SetupProgressBar(cardsOwned, cardsToNextLevel, true);
                    }
                    else
                    {
                        View.ProgressBar.SetProgressBarToMax();
                    }

                }
            }
        }

        /// <summary>
        /// Returns early without a view or linked ID, including one equal to default(TID). Both
        /// artwork images are toggled so only the matching one is active; without a preset sprite
        /// the image keeps its previous sprite.
        /// </summary>
        public void UpdateView<TID, TDef, TData, TCard>(ABaseCard<TID, TDef, TData, TCard> card) where TDef : ABaseEquipmentDefinition<TID, TDef> where TData : ABaseCardData<TID, TData>, new() where TCard : ABaseCard<TID, TDef, TData, TCard>, new()
        {
            if (View == null || LinkedEquipmentID == null || LinkedEquipmentID.Equals(default(TID))) return;

            bool isAccessory = LinkedEquipmentIDType == typeof(AccessoryID);
            bool isHat = LinkedEquipmentIDType == typeof(HatID);


            View.AccessoryDisplay.gameObject.SetActive(isAccessory);
            View.HatDisplay.gameObject.SetActive(isHat);

            if (isHat)
            {
                var hat = LeveledCardPresets.Instance.GetHatSprite((HatID)LinkedEquipmentID);
                if(hat != null)
                    View.HatDisplay.sprite = hat.Value.Image;
            }
            else if (isAccessory)
            {
                var accessory = LeveledCardPresets.Instance.GetAccessorySprite((AccessoryID)LinkedEquipmentID);
                if (accessory != null)
                    View.AccessoryDisplay.sprite = accessory.Value.Image;
            }

            if (View.CardBackground != null)
            {
                View.CardBackground.sprite = LeveledCardPresets.Instance.GetBackgroundSprite(card.Definition.Rarity);
            }

            if (View.CardCountRibbonImage != null)
            {
                View.CardCountRibbonImage.color = LeveledCardPresets.Instance.GetBackgroundColor(card.Definition.Rarity);
            }

            if (View.RibbonNew != null)
            {
                if (card.Data.Owned)
                {
                    View.RibbonNew.SetActive(false);
                }
                else
                {
                    View.RibbonNew.SetActive(true);
                }
            }


            // Returns the stat icon, a localization term for its name and the bonus value, shown
            // as e.g. "+5".
            card.Definition.GetBonusStatInfo(out var bonusStatsIcons, out var bonusString, out var bonusNumber);

            if (View.BonusStatIcon != null)
            {
                View.BonusStatIcon.sprite = bonusStatsIcons;
            }

            if (View.BonusStatNameText != null)
            {
                View.BonusStatNameText.Term = bonusString;
            }

            if (View.BonusStatNumberText != null)
            {
                View.BonusStatNumberText.text = $"+{bonusNumber}";
            }

            if (View.RarityTextLocalize != null)
            {
                View.RarityTextLocalize.Term = LeveledCardPresets.Instance.GetPlayerRarityTerm(card.Definition.Rarity).Term;
            }

            // Rarity reaches the Animator on every view update here, not in OnEnable.
            if (Animator != null)
            {
                Animator.SetInteger(_animatorHashRarity, (int)card.Definition.Rarity);
            }
        }

        /// <summary>
        /// Hides the same reward-only elements as the character card, leaving artwork, bonus stat
        /// and rarity visible.
        /// </summary>
        public void HideDetails()
        {
            if (View.ProgressBar != null)
            {
                View.ProgressBar.gameObject.SetActive(false);
            }
            if (View.CardCountRibbonImage != null)
            {
                View.CardCountRibbonImage.gameObject.SetActive(false);
            }
            if (View.RewardedCardCount != null)
            {
                View.RewardedCardCount.gameObject.SetActive(false);
            }
            if (View.RibbonNew != null)
            {
                View.RibbonNew.gameObject.SetActive(false);
            }
            if (View.BackgroundGlow != null)
            {
                View.BackgroundGlow.SetActive(false);
            }
            if (View.CardCountIcon != null)
            {
                View.CardCountIcon.SetActive(false);
            }

        }

        /// <summary>
        /// Destroys this GameObject's own Animator after detaching and destroying the
        /// ViewAnimatorBehaviour on View.Animator's object; the Animator field is not consulted.
        /// </summary>
        public void DisableAnimator()
        {
            var animator = GetComponent<Animator>();
            if (animator != null)
            {
                var viewAnimator = View.Animator.GetComponent<DorlaVia.View.Behaviour.ViewAnimatorBehaviour>();

                if (viewAnimator != null)
                {
                    viewAnimator.RemoveFromParent();
                    Destroy(viewAnimator);
                }

                Destroy(animator);
            }
        }
    }
}

/*
 * Fills one character reward card from the cached card for a linked character ID and drives its
 * extra reward details. LinkCard stores the ID, fetches the card from CharacterCard's cache and
 * hands it to UpdateView, which paints artwork, rarity background and colours, name, the "new"
 * ribbon, power and rarity label into the RewardedCardView. The reward count and progress bar are
 * separate calls: SetNumOfRewardedCards stores the count that SetProgressBar later adds to the
 * owned cards, so it must run first. HideDetails and DisableAnimator strip the card down to its
 * artwork, name and rarity.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class RewardedCardController : MonoBehaviour, ICardLinkable<CharacterCardID>, IRewardedCardHideDetails, IHasCardProgressBar, ISetNumOfRewardedCards
    {
        public RewardedCardView View;
        public Animator Animator;

        public CharacterCardID LinkedCardID { get; set; }
        private int _numOfRewardedCards;
        /// <summary>
        /// Hashed once per instance so Animator.SetInteger can use the integer ID instead of the
        /// parameter name.
        /// </summary>
        private readonly int _animatorHashRarity = Animator.StringToHash("Rarity");

        /// <summary>
        /// Maps to the info button component's enabled flag; reads false and ignores writes when
        /// the view or button is unassigned.
        /// </summary>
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


        /// <summary>
        /// Pushes the linked card's rarity, cast to int, into the Animator's Rarity parameter each
        /// time the object is enabled; with no definition found the parameter keeps its last value.
        /// </summary>
        private void OnEnable()
        {

            if (Animator != null)
            {
                var cardPresets = LeveledCardPresets.Instance;
                var cardDefinition = cardPresets.GetCardDefinition(LinkedCardID);
                if (cardDefinition != null)
                {
                    Animator.SetInteger(_animatorHashRarity, (int)cardDefinition.Rarity);
                }
            }
        }

        private void OnDisable()
        {

        }

        /// <summary>
        /// Undefined IDs are ignored, so the previous link and view stay as they were. The ID is
        /// stored before UpdateView because UpdateView draws nothing while LinkedCardID is
        /// Undefined.
        /// </summary>
        public void LinkCard(CharacterCardID cardID)
        {
            if (cardID == CharacterCardID.Undefined) return;

            UnlinkPlayer();


            LinkedCardID = cardID;

            var card = CharacterCard.GetCachedCard(cardID);

            UpdateView(card);
        }

        /// <summary>
        /// Redraws from the cache with the current ID, picking up changed card data; does nothing
        /// while the ID is Undefined.
        /// </summary>
        public void LinkSelf()
        {
            LinkCard(LinkedCardID);
        }

        public void UnlinkPlayer()
        {
            if (LinkedCardID != CharacterCardID.Undefined)
            {

                LinkedCardID = CharacterCardID.Undefined;
            }
        }

        /// <summary>
        /// Stores the count for SetProgressBar and shows it, e.g. 3 as "+3x".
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
        /// Bar value is owned plus rewarded cards against the cards needed for the next level.
        /// Example: level 1, 4 owned, 2 rewarded gives SetupProgressBar(6,
        /// GetNeededCardsForLevelUpgrade(2), true). A card below level 1 always gets this bar even
        /// if IsUpgradable is false; any other non-upgradable card shows a full bar.
        /// </summary>
        public void SetProgressBar()
        {
            if (View.ProgressBar != null)
            {
                var player = CharacterCard.GetCachedCard(LinkedCardID);

                if (player != null)
                {
                    if (CardUpgradeConstants.IsUpgradable(player) || player.Data.Level < 1)
                    {
                        int cardsOwned = player.Data.NumOfCardsOwned + _numOfRewardedCards;
                        var targetLevel = player.Data.Level + 1;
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
        /// Stops when nothing is linked, the card is missing or there is no view; optional view
        /// elements are null-checked so prefabs may omit them, but AvatarController must be
        /// assigned.
        /// </summary>
        public void UpdateView(CharacterCard player)
        {
            if (LinkedCardID == CharacterCardID.Undefined || player == null || View == null) return;

            var playerData = player.Data;
            var definition = player.Definition;
            View.AvatarController.SetPlayer(definition.AvatarDefinition, null, null);

            if (View.CardBackground != null)
            {
                View.CardBackground.sprite = LeveledCardPresets.Instance.GetBackgroundSprite(definition.Rarity);
            }

            if (View.CardCountRibbonImage != null)
            {
                View.CardCountRibbonImage.color = LeveledCardPresets.Instance.GetBackgroundColor(definition.Rarity);
            }

            if (View.NameText != null)
            {
                View.NameText.text = definition.GetLocalizedName();
                View.NameText.color = LeveledCardPresets.Instance.GetBackgroundColor(definition.Rarity);
            }

            if (View.RibbonNew != null)
            {
                // The "new" ribbon is shown exactly when the player does not own the card yet.
                if (player.Data.Owned)
                {
                    View.RibbonNew.SetActive(false);
                }
                else
                {
                    View.RibbonNew.SetActive(true);
                }
            }

            if (View.PowerNumberText != null)
            {
                var totalPower = CardUpgradeConstants.GetFootballLevelStatsNormalized(definition.ID, playerData.Level).TotalPower;
                View.PowerNumberText.SetText(totalPower.ToString());
            }

            if (View.RarityTextLocalize != null)
            {
                View.RarityTextLocalize.Term = LeveledCardPresets.Instance.GetPlayerRarityTerm(definition.Rarity).Term;
            }
        }

        private void OnPlayerChanged(CharacterCard player, CardChangeType changeType)
        {
            UpdateView(player);
        }

        private void OnInfoUpgradeButtonClicked()
        {
            WindowMgr.OpenWindowOnRoot(WindowID.UpgradeCard, LinkedCardID);
        }

        /// <summary>
        /// Deactivates progress bar, count ribbon, count text, "new" ribbon, glow and count icon;
        /// nothing in this class reactivates them.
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
        /// Looks up the Animator on this GameObject, not the Animator field. When one exists, the
        /// ViewAnimatorBehaviour on View.Animator's object is detached with RemoveFromParent before
        /// both components are destroyed at the end of the frame.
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

/*
 * Drives one perk card in the UI: it wires the view's swap, upgrade and shop buttons while the
 * view is shown, and on each UpdateView it sets the sprite, name, duration, owned count and which
 * buttons are visible from the card's data and state. Buying an upgrade charges coins, reports the
 * upgrade to the PlayFab manager, raises the level locally and then relinks the card, after an
 * optional 0.8 second animation. Swap requests go out through the static SignalPerkSwap, which
 * every perk card controller shares.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Perks.Presets;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class PerkCardController : ACardController<PerkID, PerkCard, PerkCardController> {
        /// <summary>
        /// Cast of the base view; it is null when the view is not a PerkCardView, and the show and
        /// hide handlers check for that.
        /// </summary>
        private PerkCardView PerkView {
            get {
                return this.View as PerkCardView;
            }
        }

        public override PerkCard GetCachedCard(PerkID cardID) {
            return base.GetCachedCard(cardID);
        }

        public override PerkCardController GetThis() {
            return this;
        }

        protected override void LinkCardChangeEvent(PerkCard card) {
            card.OnCardChange += OnCardChanged;
        }

        protected override void UnlinkCardChangeEvent(PerkCard card) {
            card.OnCardChange -= OnCardChanged;
        }

        protected override strange.extensions.signal.impl.Signal<PerkCard> HighlightCardSignal {
            get { return PerkCard.SignalOnCardHighlightedInAlbum; }
        }

        protected override strange.extensions.signal.impl.Signal<PerkCard> SelectCardForUseSignal {
            get { return PerkCard.SignalOnCardSelectedForUse; }
        }

        /// <summary>
        /// Listeners added here are removed in OnHideView with the same method groups. Without that
        /// pairing, each show would add another handler and one click would fire several times.
        /// </summary>
        protected internal override void OnShowView(BaseParentViewBehaviour parentView) {
            base.OnShowView(parentView);
            if (this.PerkView != null) {
                if (this.PerkView.SwapButton) {
                    this.PerkView.SwapButton.onClick.AddListener(SetCardToBeSwapped);
                }
                if (this.PerkView.UpgradeButton) {
                    this.PerkView.UpgradeButton.onClick.AddListener(UpgradeCard);
                }
                if (this.PerkView.ShopButton) {
                    this.PerkView.ShopButton.onClick.AddListener(ShopButtonClicked);
                }
            }
        }

        protected internal override void OnHideView(BaseParentViewBehaviour parentView) {
            base.OnHideView(parentView);
            if (this.PerkView != null) {
                if (this.PerkView.SwapButton) {
                    this.PerkView.SwapButton.onClick.RemoveListener(SetCardToBeSwapped);
                }
                if (this.PerkView.UpgradeButton) {
                    this.PerkView.UpgradeButton.onClick.RemoveListener(UpgradeCard);
                }
                if (this.PerkView.ShopButton) {
                    this.PerkView.ShopButton.onClick.RemoveListener(ShopButtonClicked);
                }
            }
        }

        public override void UpdateView(PerkCard card) {
            base.UpdateView(card);

            if (this.View.AvatarController && card.Definition != null) {
                this.View.AvatarController.ImageView.Perk.sprite = card.Definition.PerkSprite;
            }

            if (this.View.OpenFromCmp != null) {
                // A locked card shows the term of the season that opens at the definition's
                // AvailableFromLvl, and the label is visible only while the card is locked.
                if (State == CardState.Locked && card.Definition != null) {
                    ASeason season = MultiplayerLeaguesManager.Instance.GetSeason(card.Definition.AvailableFromLvl);
                    this.View.OpenFromCmp.text = season.SeasonTerm.GetTranslation();
                }
                this.View.OpenFromCmp.gameObject.SetActive(State == CardState.Locked);
            }

            if (this.View.Name && card.Definition != null) {
                this.View.Name.text = card.Definition.GetLocalizedName();
                // The name object is only ever switched on here, never off, so an empty localized
                // name leaves it as it was.
                if (this.View.Name.text != string.Empty) {
                    this.View.Name.gameObject.SetActive(true);
                }
            }

            if (this.PerkView.EffectDurationText != null) {
                // Duration is shown in seconds, so 5 becomes "5s".
                this.PerkView.EffectDurationText.SetText(card.Duration + "s");
            }

            bool owned = card.Data.Owned;
            bool hasAnyCopies = card.Data.NumOfCardsOwned > 0;
            // True only when the perk offer list is non-empty and this view has a ShopButton.
            bool hasAnyOffers = DorlaVia.Utils.Singleton<OfferManager>.Instance.perkOffers != null && DorlaVia.Utils.Singleton<OfferManager>.Instance.perkOffers.Count > 0 && PerkView.ShopButton;
            // True only for an owned card with zero copies, shown in the album, while offers
            // exist. In that case the shop button takes the place of the owned count.
            bool notOwnedButAvailableInShop = owned && !hasAnyCopies && hasAnyOffers && InAlbum;
            if (this.PerkView.OwnedCountGO != null) {
                this.PerkView.OwnedCountGO.SetActive(owned && !notOwnedButAvailableInShop);
            }

            if (this.PerkView.OwnedCountText != null) {
                this.PerkView.OwnedCountText.SetText("x" + card.Data.NumOfCardsOwned);
                // A count of zero turns red, as in "x0".
                this.PerkView.OwnedCountText.color = card.Data.NumOfCardsOwned > 0 ? Color.white : Color.red;
            }

            if (this.PerkView.ShopButton != null) {
                this.PerkView.ShopButton.gameObject.SetActive(notOwnedButAvailableInShop);
            }

            if (this.PerkView.UpgradeButton) {
                // A card can be upgraded while its level is at least 1 and below the number of
                // duration steps. With three durations, levels 1 and 2 can upgrade and level 3
                // cannot.
                bool upgradeable = card.Data.Owned
                    && card.Data.Level > 0
                    && card.Data.Level < card.Definition.Duration.Length;
                this.PerkView.UpgradeButton.gameObject.SetActive(upgradeable);

                if (upgradeable && this.PerkView.UpgradeButtonDisplay != null) {
                    this.PerkView.UpgradeButtonDisplay.SetPrice(new CurrencyAmount(
                        CurrencyID.Coins, LeveledCardPresets.Instance.GetPerkUpgradeCost(card.Data.Level, card.Definition.Rarity)));

                    // The button shows the gain in duration: 4 at the current level and 5 at the
                    // next gives 1.
                    float currentLvlDur = card.Definition.GetDurationAtLevel(card.Data.Level);
                    float afterUpgradeDur = card.Definition.GetDurationAtLevel(card.Data.Level + 1);
                    this.PerkView.UpgradeButtonDisplay.SetNextLevelAddition(afterUpgradeDur - currentLvlDur);
                }
            }

            if (this.PerkView.SwapButton) {
                // Swapping is offered only to owned cards above level 0, and only when there is
                // more than one perk slot or this perk is not in the deck.
                this.PerkView.SwapButton.gameObject.SetActive(card.Data.Owned
                    && card.Data.Level > 0
                    && (CampaignGlobalData.GetPerkSlotIDArray().Length > 1 || !card.ID.IsPerkInDeck()));
            }
            if (this.PerkView.Button != null) {
                this.PerkView.Button.interactable = State != CardState.Locked && State != CardState.NonActive;
            }

            // This block runs last, so in the leagues window it overrides the state, interactivity
            // and owned-count visibility set above.
            if (InLeaguesWindow) {
                State = CardState.NonActive;
                Interactable = false;
                if (this.PerkView.OwnedCountGO) {
                    this.PerkView.OwnedCountGO.SetActive(false);
                }
            }
        }

        public override bool IsSelected() {
            // A perk card counts as selected when its perk is in the deck.
            return base.LinkedCardID.IsPerkInDeck();
        }

        private void SetCardToBeSwapped() {
            SignalPerkSwap.Dispatch(this);
            // The clicked marker is hidden after the swap is announced, so the card no longer
            // looks picked.
            this.PerkView.ClickedGO.SetActive(false);
        }

        private void UpgradeCard() {
            PerkCard card = GetCachedCard(base.LinkedCardID);
            // The cost depends on the current level and the rarity, the same lookup UpdateView
            // uses for the shown price.
            int cost = LeveledCardPresets.Instance.GetPerkUpgradeCost(card.Data.Level, card.Definition.Rarity);

            if (Currency.Instance.HasEnoughCurrency(CurrencyID.Coins, cost)) {
                // The server call, the local coin spend and the level increment all happen here.
                // The level is raised before LinkSelf runs, so the relink sees the new level.
                Singleton<PlayfabManager>.Instance.UpgradePerkCard(card, cost);
                CampaignGlobalData.NumPerkUpgradesBought++;
                Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, cost);
                card.Data.Level++;
                
                SoundManager.PlaySFX(SoundModel.Instance.UpgradeBought);
                if (this.PerkView.UpgradeAnim) {
                    StartCoroutine(this.PlayUpgradeAnimation());
                } else {
                    LinkSelf();
                }
            } else {
                // Without enough coins, the shop opens on its coins tab instead.
                WindowExt.ShowShop(null, NewShopWindowController.Tab.Coins);
            }
        }

        public override void HighlightCard() {
            base.HighlightCard();
            this.PerkView.ClickedGO.SetActive(true);
        }

        public override void RemoveHighlight() {
            base.RemoveHighlight();
            this.PerkView.ClickedGO.SetActive(false);
        }

        /// <summary>
        /// Locks the card button for 0.8 seconds while the upgrade animation plays. Afterwards it
        /// relinks the card and restores the clicked marker if the card is still highlighted in the
        /// album.
        /// </summary>
        private IEnumerator PlayUpgradeAnimation() {
            this.View.Button.interactable = false;
            this.PerkView.ClickedGO.SetActive(false);
            this.PerkView.UpgradeAnim.gameObject.SetActive(true);
            yield return new WaitForSeconds(.8f);
            LinkSelf();

            this.View.Button.interactable = true;
            if (this._highlightedInAlbum) {
                this.PerkView.ClickedGO.SetActive(true);
            }
            this.PerkView.UpgradeAnim.gameObject.SetActive(false);
        }

        private void ShopButtonClicked() {
            WindowExt.ShowShop(null, NewShopWindowController.Tab.Perks);
        }

        /// <summary>
        /// The signal is static, so one instance serves all perk card controllers; listeners
        /// receive the controller that asked to swap.
        /// </summary>
        public static strange.extensions.signal.impl.Signal<PerkCardController> SignalPerkSwap { get; } = new strange.extensions.signal.impl.Signal<PerkCardController>();
    }
}

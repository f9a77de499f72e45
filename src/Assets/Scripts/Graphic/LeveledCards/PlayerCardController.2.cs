/*
 * Drives one character card: it hooks the card's change event and album signals through the base
 * controller. On each UpdateView it sets the avatar, the unlock level for locked cards and the
 * name, tinted by rarity. A card counts as selected when it matches the campaign's selected
 * character.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class PlayerCardController : ACardController<CharacterCardID, CharacterCard, PlayerCardController> {
        public override CharacterCard GetCachedCard(CharacterCardID cardID) {
            return base.GetCachedCard(cardID);
        }

        public override PlayerCardController GetThis() {
            return this;
        }

        protected override void LinkCardChangeEvent(CharacterCard card) {
            card.OnCardChange += OnCardChanged;
        }

        protected override void UnlinkCardChangeEvent(CharacterCard card) {
            card.OnCardChange -= OnCardChanged;
        }

        protected override strange.extensions.signal.impl.Signal<CharacterCard> HighlightCardSignal {
            get { return CharacterCard.SignalOnCardHighlightedInAlbum; }
        }

        protected override strange.extensions.signal.impl.Signal<CharacterCard> SelectCardForUseSignal {
            get { return CharacterCard.SignalOnCardSelectedForUse; }
        }

        public override void UpdateView(CharacterCard card) {
            base.UpdateView(card);
            // When there is no definition, the null checks below skip the avatar, the unlock text
            // and the name.
            CharacterCardDefinition charDefinition = (CharacterCardDefinition)card.IDefinition;

            if (this.View.AvatarController && charDefinition != null) {
                this.View.AvatarController.SetPlayer(charDefinition.AvatarDefinition);
            }

            if (this.View.OpenFromCmp != null) {
                if (State == CardState.Locked && charDefinition != null) {
                    // A locked character shows its raw unlock level as a number, such as "12",
                    // rather than a season term.
                    this.View.OpenFromCmp.text = charDefinition.AvailableFromLvl.ToString();
                }
                this.View.OpenFromCmp.gameObject.SetActive(State == CardState.Locked);
            }

            if (this.View.Name && charDefinition != null) {
                this.View.Name.text = charDefinition.GetLocalizedName();
                // The colour comes from the rarity background preset and is applied only when the
                // name is non-empty.
                Color color = LeveledCardPresets.Instance.GetBackgroundColor(charDefinition.Rarity);
                if (this.View.Name.text != string.Empty) {
                    this.View.Name.gameObject.SetActive(true);
                    this.View.Name.color = color;
                }
            }
        }

        public override bool IsSelected() {
            // Returns false when no character is selected.
            if (CampaignGlobalData.SelectedCharacter != null
                && CampaignGlobalData.SelectedCharacter.CardID == base.LinkedCardID) {
                return true;
            }
            return false;
        }
    }
}

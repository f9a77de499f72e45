/*
 * Binds the generic card controller to hat cards. The overrides point the base class at the hat
 * card cache, the hat highlight and selection signals, and the per-card change event. UpdateView
 * adds the hat sprite on the avatar and, for locked hats, the level at which the hat opens.
 * IsSelected compares the campaign's selected character's hat with the card this controller is
 * linked to.
 */
using UnityEngine;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using static Assets.Scripts.Data.GlobalData;
using Strategy;
using strange.extensions.signal.impl;
using Assets.Scripts.Objects.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Utils;
using Singletons;
using Utils;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class HatCardController : ACardController<HatID, HatCard, HatCardController> {
        public override HatCard GetCachedCard(HatID cardID) {
            return ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.GetCachedCard(cardID);
        }

        public override HatCardController GetThis() {
            return this;
        }

        /// <summary>
        /// Link and Unlink build delegates for the same instance and method. C# delegate removal
        /// matches on target and method, so the -= in Unlink removes the handler added here.
        /// </summary>
        protected override void LinkCardChangeEvent(HatCard card) {
            card.OnCardChange += new ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.CardChangeAction(this.OnCardChanged);
        }

        protected override void UnlinkCardChangeEvent(HatCard card) {
            card.OnCardChange -= new ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.CardChangeAction(this.OnCardChanged);
        }

        protected override Signal<HatCard> HighlightCardSignal {
            get {
                return ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.SignalOnCardHighlightedInAlbum;
            }
        }

        protected override Signal<HatCard> SelectCardForUseSignal {
            get {
                return ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.SignalOnCardSelectedForUse;
            }
        }

        public override void UpdateView(HatCard card) {
            base.UpdateView(card);

            // An explicit cast throws if IDefinition holds another type. Null passes through and
            // is checked below.
            HatDefinition hat = (HatDefinition)card.IDefinition;
            if (View.AvatarController) {
                // Only the hat sprite is passed; the other avatar slots get null.
                View.AvatarController.SetPlayer(null, LeveledCardPresets.Instance.GetHatSprite(card.ID), null);
            }
            if (View.OpenFromCmp != null) {
                // The text is rewritten only when locked with a definition, so otherwise the label
                // keeps its previous text but is hidden by the next line.
                if (this.State == CardState.Locked && hat != null) {
                    View.OpenFromCmp.text = hat.AvailableFromLvl.ToString();
                }
                View.OpenFromCmp.gameObject.SetActive(this.State == CardState.Locked);
            }
        }

        public override bool IsSelected() {
            // No selected character counts as not selected.
            if ((CampaignGlobalData.SelectedCharacter != null) && (CampaignGlobalData.SelectedCharacter.HatID == this.LinkedCardID)) {
                return true;
            }
            return false;
        }
    }
}

/*
 * Accessory version of the card controller, binding the generic base to the accessory card cache,
 * its change event and its highlight and select-for-use signals. Its UpdateView adds the accessory
 * sprite and, for locked cards, the level the accessory opens from. IsSelected compares the
 * selected character's accessory with the linked ID, which feeds the base class's InTeam state.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using UnityEngine;
using DorlaVia.Utils;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class AccessoryCardController
        : ACardController<AccessoryID, AccessoryCard, AccessoryCardController>
    {
        public override AccessoryCard GetCachedCard(AccessoryID cardID)
        {
            return AccessoryCard.GetCachedCard(cardID);
        }

        public override AccessoryCardController GetThis()
        {
            return this;
        }

        protected override void LinkCardChangeEvent(AccessoryCard card)
        {
            card.OnCardChange += OnCardChanged;
        }

        protected override void UnlinkCardChangeEvent(AccessoryCard card)
        {
            card.OnCardChange -= OnCardChanged;
        }

        protected override Signal<AccessoryCard> HighlightCardSignal
        {
            get { return AccessoryCard.SignalOnCardHighlightedInAlbum; }
        }

        protected override Signal<AccessoryCard> SelectCardForUseSignal
        {
            get { return AccessoryCard.SignalOnCardSelectedForUse; }
        }

        /// <summary>
        /// The base runs first, so State is current before OpenFromCmp reads it.
        /// </summary>
        public override void UpdateView(AccessoryCard card)
        {
            base.UpdateView(card);

            var definition = (AccessoryDefinition)card.IDefinition;

            if (View.AvatarController)
            {
                // Only the third argument is supplied, the accessory sprite looked up by ID.
                View.AvatarController.SetPlayer(null, null, 
                    Singleton<LeveledCardPresets>.Instance.GetAccessorySprite(card.ID));
            }

            if (View.OpenFromCmp != null)
            {
                // The unlock level is written only for a locked card with a definition, while the
                // label's visibility follows State alone.
                if (State == CardState.Locked && definition != null)
                {
                    View.OpenFromCmp.text = definition.AvailableFromLvl.ToString();
                }
                View.OpenFromCmp.gameObject.SetActive(State == CardState.Locked);
            }
        }

        public override bool IsSelected()
        {
            // With no character selected the card counts as not selected.
            if (GlobalData.CampaignGlobalData.SelectedCharacter != null)
            {
                if (GlobalData.CampaignGlobalData.SelectedCharacter.AccessoryID == LinkedCardID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

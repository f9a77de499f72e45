/*
 * Binds the card controller to accessory cards. It looks them up in AccessoryCard's cache, uses
 * AccessoryCard's highlight and select-for-use signals and change event, and counts a card as
 * selected when it is the selected campaign character's accessory.
 */
using Assets.Scripts.Data.Character;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class AccessoryCardController : ACardController<AccessoryID, AccessoryCard, AccessoryCardController>
    {
        public override AccessoryCard GetCachedCard(AccessoryID cardID)
        {
            return AccessoryCard.GetCachedCard(cardID);
        }

        public override AccessoryCardController GetThis() => this;

        protected override void LinkCardChangeEvent(AccessoryCard card)
        {
            card.OnCardChange += OnCardChanged;
        }

        protected override void UnlinkCardChangeEvent(AccessoryCard card)
        {
            card.OnCardChange -= OnCardChanged;
        }

        protected override Signal<AccessoryCard> HighlightCardSignal => AccessoryCard.SignalOnCardHighlightedInAlbum;
        protected override Signal<AccessoryCard> SelectCardForUseSignal => AccessoryCard.SignalOnCardSelectedForUse;

        /// <summary>
        /// Calls the base first, so State is current before the unlock-level label is decided. The
        /// label shows the definition's AvailableFromLvl only while the card is Locked.
        /// </summary>
        public override void UpdateView(AccessoryCard card)
        {
            base.UpdateView(card);
            var definition = (AccessoryDefinition) card.IDefinition;
            
            if (View.AvatarController)
                View.AvatarController.SetPlayer(null, null, LeveledCardPresets.Instance.GetAccessorySprite(card.ID));
            
            if (View.OpenFromCmp != null)
            {
                if (State == CardState.Locked && definition != null)
                {
                    View.OpenFromCmp.text = definition.AvailableFromLvl.ToString();
                }
                View.OpenFromCmp.gameObject.SetActive(State == CardState.Locked);
            }
        }

        /// <summary>
        /// With no selected character nothing counts as selected, so no accessory reaches InTeam.
        /// </summary>
        public override bool IsSelected()
        {
            if(CampaignGlobalData.SelectedCharacter != null &&
               CampaignGlobalData.SelectedCharacter.AccessoryID == LinkedCardID)
                return true;

            return false;
        }
    }
}

/*
 * Fills one album card for a character. It plugs CharacterCard into the generic card controller
 * base, routing cache lookup, change subscription and the highlight and select-for-use signals to
 * CharacterCard. On each UpdateView it then draws the avatar, the unlock level when locked, and
 * the rarity-coloured name.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class PlayerCardController : ACardController<CharacterCardID, Objects.LeveledCards.Characters.CharacterCard, PlayerCardController>
    {
        public override Objects.LeveledCards.Characters.CharacterCard GetCachedCard(CharacterCardID cardID)
        {
            return Objects.LeveledCards.Characters.CharacterCard.GetCachedCard(cardID);
        }

        public override PlayerCardController GetThis()
        {
            return this;
        }

        protected override void LinkCardChangeEvent(Objects.LeveledCards.Characters.CharacterCard card)
        {
            card.OnCardChange += OnCardChanged;
        }

        protected override void UnlinkCardChangeEvent(Objects.LeveledCards.Characters.CharacterCard card)
        {
            card.OnCardChange -= OnCardChanged;
        }

        protected override Signal<Objects.LeveledCards.Characters.CharacterCard> HighlightCardSignal => Objects.LeveledCards.Characters.CharacterCard.SignalOnCardHighlightedInAlbum;

        protected override Signal<Objects.LeveledCards.Characters.CharacterCard> SelectCardForUseSignal => Objects.LeveledCards.Characters.CharacterCard.SignalOnCardSelectedForUse;

        public override void UpdateView(Objects.LeveledCards.Characters.CharacterCard card)
        {
            base.UpdateView(card);

            // Card Art
            var def = (Objects.LeveledCards.Characters.CharacterCardDefinition)card.IDefinition;
            if (View.AvatarController && def != null)
            {
                // Album art shows the bare character, with default values standing in for hat and
                // accessory.
                View.AvatarController.SetPlayer(def.AvatarDefinition, null, null);
            }

            //Update locked image and level note
            if (View.OpenFromCmp != null)
            {
                // The level text is written only while locked, and the field is hidden in every
                // other state, so an old level never shows on an open card.
                if (State == CardState.Locked && def != null)
                {
                    View.OpenFromCmp.text = def.AvailableFromLvl.ToString();
                }

                View.OpenFromCmp.gameObject.SetActive(State == CardState.Locked);
            }

            // Name
            if (View.Name && def != null)
            {
                View.Name.text = def.GetLocalizedName();

                // Name colour is the background colour preset for the card's rarity.
                var color = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(def.Rarity);

                // An empty localized name leaves the name object in whatever active state it
                // already had.
                if (View.Name.text != string.Empty)
                {
                    View.Name.gameObject.SetActive(true);
                    View.Name.color = color;
                }
            }
        }

        public override bool IsSelected()
        {
            // No selected character means no card counts as selected; otherwise a match on card ID
            // alone is enough, whatever hat or accessory is worn.
            if (CampaignGlobalData.SelectedCharacter != null
                && CampaignGlobalData.SelectedCharacter.CardID == LinkedCardID)
                return true;

            return false;
        }
    }
}

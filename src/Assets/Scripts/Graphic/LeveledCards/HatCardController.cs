/*
 * Binds the generic card view controller to hat cards. Card lookups and the highlight and
 * use-selection signals all go to static members of the shared hat card base type, so every hat
 * controller reads the same cache and raises the same signals. Card change events are wired to
 * OnCardChanged. UpdateView adds the hat sprite and the locked-state level on top of the base
 * drawing.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class HatCardController : ACardController<HatID, HatCard, HatCardController>
    {
        #region View controller minimal implementation
        /// <summary>
        /// Gets the cached card from the cached collection.
        /// </summary>
        /// <returns></returns>
        public override HatCard GetCachedCard( HatID cardID ) => ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.GetCachedCard( cardID );

        public override HatCardController GetThis() => this;

        /// <summary>
        /// Each call adds another subscription, so every link needs exactly one matching unlink, or
        /// OnCardChanged runs more than once per change.
        /// </summary>
        protected override void LinkCardChangeEvent( HatCard card )
        {
            card.OnCardChange += OnCardChanged;
        }

        protected override void UnlinkCardChangeEvent( HatCard card )
        {
            card.OnCardChange -= OnCardChanged;
        }

        protected override Signal<HatCard> HighlightCardSignal => ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.SignalOnCardHighlightedInAlbum;

        protected override Signal<HatCard> SelectCardForUseSignal => ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.SignalOnCardSelectedForUse;

        #endregion

        #region ACardViewController

        public override void UpdateView( HatCard card )
        {
            base.UpdateView( card );

            // The cast throws if the definition is some other type. A null definition stays null,
            // which the locked check below guards against.
            HatDefinition def = (HatDefinition)card.IDefinition;

            //Setting the avatar view.
            if( View.AvatarController )
            {
                // No player is passed, only the hat sprite looked up from the presets by this
                // card's ID.
                View.AvatarController.SetPlayer( null, Singleton<LeveledCardPresets>.Instance.GetHatSprite( card.ID ) );
            }

            if (View.OpenFromCmp != null)
            {
                if (State == CardState.Locked && def != null)
                {
                    View.OpenFromCmp.text = (def.AvailableFromLvl).ToString();
                }
                // Hidden in every other state, so a card that gets unlocked loses the label on its
                // next update.
                View.OpenFromCmp.gameObject.SetActive( State == CardState.Locked );
            }
        }

        /// <summary>
        /// Determines whether the current card shown in the view is the card selected.
        /// </summary>
        /// <returns></returns>
        public override bool IsSelected()
        {
            // True only when the campaign data has a selected character and that character wears
            // this controller's hat; with no selected character the answer is false.
            if (GlobalData.CampaignGlobalData.SelectedCharacter != null && GlobalData.CampaignGlobalData.SelectedCharacter.HatID == LinkedCardID)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}

/*
 * A select button for the highlighted character, hat or accessory: an owned card that is not the
 * one worn can be selected for matches (CardUtils.SelectCard and its hat and accessory forms, which
 * save the choice on the device and the server); the album's cards then redraw which one is worn.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;

namespace Assets.Scripts.Graphic.Buttons
{
    public class SelectButtonController : ButtonStateController
    {
        public ButtonStateDef StateNotOwned;
        public ButtonStateDef StateSelected;
        public ButtonStateDef StateAvailable;

        private System.Func<bool> _select;
        private System.Func<bool> _isSelected;

        protected override void OnHighlightedCardChanged(CharacterCard character)
        {
            _select = () => CardUtils.SelectCard(character.ID) && Dispatch(CharacterCard.SignalOnCardSelectedForUse, character);
            _isSelected = () => Data.GlobalData.CampaignGlobalData.SelectedCharacter.CardID == character.ID;
            UpdateButtonState();
        }

        protected override void OnHighlightedHatChanged(HatCard hat)
        {
            _select = () => CardUtils.SelectCard(hat.ID) && Dispatch(HatCard.SignalOnCardSelectedForUse, hat);
            _isSelected = () => Data.GlobalData.CampaignGlobalData.SelectedCharacter.HatID == hat.ID;
            UpdateButtonState();
        }

        protected override void OnHighlightedAccessoryChanged(AccessoryCard accessory)
        {
            _select = () => CardUtils.SelectCard(accessory.ID) && Dispatch(AccessoryCard.SignalOnCardSelectedForUse, accessory);
            _isSelected = () => Data.GlobalData.CampaignGlobalData.SelectedCharacter.AccessoryID == accessory.ID;
            UpdateButtonState();
        }

        private static bool Dispatch<TCard>(strange.extensions.signal.impl.Signal<TCard> signal, TCard card)
        {
            signal.Dispatch(card);
            return true;
        }

        private void UpdateButtonState()
        {
            if (_lastChangedCard.IData == null || !_lastChangedCard.IData.Owned)
            {
                SetState(StateNotOwned);
            }
            else
            {
                SetState(_isSelected() ? StateSelected : StateAvailable);
            }
        }

        protected override void ResetToDefaultState()
        {
            SetStateGameObjectsActive(StateNotOwned, false);
            SetStateGameObjectsActive(StateSelected, false);
            SetState(StateAvailable);
        }

        protected override void OnButtonClicked()
        {
            base.OnButtonClicked();
            if (_select != null && _select())
            {
                UpdateButtonState();
            }
        }
    }
}

/*
 * Base for view behaviours that follow which character, hat and accessory cards are in focus in
 * the album. On show it starts from the campaign's selected setup, then listens to the three
 * highlight signals. Each highlight or data change on a followed card goes through a Set method,
 * which moves the data-change subscription and calls the matching abstract hook. On hide all
 * listeners and subscriptions are removed.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using DorlaVia.View.Behaviour;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public abstract class ReactToHighlightedCardBehaviour : ABaseViewBehaviour
    {
        /// <summary>
        /// Card passed to the most recent Set call; UnlinkLastCard uses it to find which data
        /// handler to detach.
        /// </summary>
        protected ICard _lastChangedCard;
        protected CharacterCard _currentCard;
        protected HatCard _currentHat;
        protected AccessoryCard _currentAccessory;
        
        protected internal override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);

            // Runs before the listeners are added, so the hooks first fire for the saved
            // selection; SelectedCharacter is read without a null check, so a selection must exist
            // when the view shows.
            InitializeToSelectedCharacter();

            CharacterCard.SignalOnCardHighlightedInAlbum.AddListener(OnCharacterClicked);
            HatCard.SignalOnCardHighlightedInAlbum.AddListener(OnHatClicked);
            AccessoryCard.SignalOnCardHighlightedInAlbum.AddListener(OnAccessoryClicked);
        }
        
        protected internal override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);

            if(CharacterCard.SignalOnCardHighlightedInAlbum != null)
                CharacterCard.SignalOnCardHighlightedInAlbum.RemoveListener(OnCharacterClicked);
            
            if(HatCard.SignalOnCardHighlightedInAlbum != null)
                HatCard.SignalOnCardHighlightedInAlbum.RemoveListener(OnHatClicked);

            if(AccessoryCard.SignalOnCardHighlightedInAlbum != null)
                AccessoryCard.SignalOnCardHighlightedInAlbum.RemoveListener(OnAccessoryClicked);

            // Pairs with the subscriptions made in the Set methods; without it a hidden view would
            // keep reacting to card data changes.
            if (_currentCard != null)
            {
                _currentCard.Data.OnDataChanged -= OnChangeOnCurrentCard;
            }

            if (_currentHat != null)
            {
                _currentHat.Data.OnDataChanged -= OnChangeOnCurrentHat;
            }

            if (_currentAccessory != null)
            {
                _currentAccessory.Data.OnDataChanged -= OnChangeOnCurrentAccessory;
            }
        }

        private void InitializeToSelectedCharacter()
        {
            var settings = Data.GlobalData.CampaignGlobalData.SelectedCharacter;
            // Each lookup must yield a card, since the Set methods dereference Data without a null
            // check.
            var character = CharacterCard.GetCachedCard(settings.CardID);
            var hat = HatCard.GetCachedCard(settings.HatID);
            var accessory = AccessoryCard.GetCachedCard(settings.AccessoryID);

            SetCharacter(character);
            SetHat(hat);
            SetAccessory(accessory);
        }
        
        private void OnCharacterClicked(CharacterCard character)
        {
            SetCharacter(character);
        }
        
        private void OnHatClicked(HatCard hat)
        {
            SetHat(hat);
        }
        
        private void OnAccessoryClicked(AccessoryCard accessory)
        {
            SetAccessory(accessory);
        }

        private void SetCharacter(CharacterCard card)
        {
            // Detaching before attaching keeps a single subscription when the same card is set
            // again, as OnChangeOnCurrentCard does.
            UnlinkLastCard();
            _currentCard = card;
            _lastChangedCard = card;

            _currentCard.Data.OnDataChanged += OnChangeOnCurrentCard;
            OnHighlightedCardChanged(card);
        }

        private void SetHat(HatCard hat)
        {
            UnlinkLastCard();
            _currentHat = hat;
            _lastChangedCard = hat;

            _currentHat.Data.OnDataChanged += OnChangeOnCurrentHat;

            OnHighlightedHatChanged(hat);
        }

        private void SetAccessory(AccessoryCard accessory)
        {
            UnlinkLastCard();
            _currentAccessory = accessory;
            _lastChangedCard = accessory;

            _currentAccessory.Data.OnDataChanged += OnChangeOnCurrentAccessory;

            OnHighlightedAccessoryChanged(accessory);
        }

        private void UnlinkLastCard()
        {
            // Only the handler of the most recently set card is detached, found by reference
            // comparison in the order character, hat, accessory.
            if (_lastChangedCard != null)
            {
                if (_lastChangedCard == _currentCard)
                {
                    _currentCard.Data.OnDataChanged -= OnChangeOnCurrentCard;
                }
                else if (_lastChangedCard == _currentHat)
                {
                    _currentHat.Data.OnDataChanged -= OnChangeOnCurrentHat;
                }
                else if (_lastChangedCard == _currentAccessory)
                {
                    _currentAccessory.Data.OnDataChanged -= OnChangeOnCurrentAccessory;
                }
            }
        }
        
        private void OnChangeOnCurrentCard(CharacterCardData data, CardChangeType changetype)
        {
            // Re-setting the same card re-runs the hook with the updated data; when it is still
            // the last changed card its handler is removed and added back, leaving one.
            SetCharacter(_currentCard);
        }

        private void OnChangeOnCurrentHat(HatCardData data, CardChangeType changeType)
        {
            SetHat(_currentHat);
        }
        
        private void OnChangeOnCurrentAccessory(AccessoryCardData data, CardChangeType changeType)
        {
            SetAccessory(_currentAccessory);
        }
        
        /// <summary>
        /// Subclasses update their display here; each hook is called on show, on highlight and on a
        /// data change of the card it follows.
        /// </summary>
        protected abstract void OnHighlightedCardChanged(CharacterCard character);
        protected abstract void OnHighlightedHatChanged(HatCard hat);
        protected abstract void OnHighlightedAccessoryChanged(AccessoryCard accessory);
    }
}

/*
 * Displays one character card as a tile: avatar, rarity background, name, upgrade progress and
 * power number. LinkCard records the card ID, subscribes to that cached card's change event and
 * redraws. Every later change runs UpdateView again, which first sorts the card into a CardState
 * and then shows or hides the progress bar for that state. UnlinkPlayer runs before relinking and
 * on destroy, so a card never keeps a handler pointing at an old or destroyed view.
 */
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.Utils;
using DorlaVia.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Graphic.LeveledCards
{
    public class SimpleCardControler : SingleButtonViewBehaviour
    {
        /// <summary>
        /// UpdateView does nothing while this is unassigned, and the background, progress bar and
        /// power text are each checked before use.
        /// </summary>
        public SimpleCardView View;

        /// <summary>
        /// Serialized so a card can be set in the inspector and linked later with LinkSelf, but not
        /// editable there.
        /// </summary>
        [SerializeField]
        [DisableInInspector]
        private CharacterCardID _linkedCardID;

        /// <summary>
        /// Recomputed by DetermineState on every UpdateView, so the Locked default only holds until
        /// the first redraw.
        /// </summary>
        [SerializeField]
        [DisableInInspector]
        private CardState _state = CardState.Locked;

        /// <summary>
        /// Gets the card that is linked to this view.
        /// </summary>
        public CharacterCardID LinkedCardID => _linkedCardID;

        // Signal events
        private static readonly strange.extensions.signal.impl.Signal<PlayerCardController> _signalOnCardClick = new strange.extensions.signal.impl.Signal<PlayerCardController>();
        public static strange.extensions.signal.impl.Signal<PlayerCardController> SignalOnCardClick => _signalOnCardClick;

        /// <summary>
        /// Removes the change handler so the cached card does not keep calling a destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            UnlinkPlayer();
        }

        /// <summary>
        /// Links given card to view.
        /// </summary>
        /// <param name="cardID"></param>
        public void LinkCard(CharacterCardID cardID)
        {
            // An Undefined ID is ignored: the current link, subscription and display stay as they
            // were. Otherwise the old card is unlinked first, or its handler would keep redrawing
            // this view.
            if (cardID != CharacterCardID.Undefined)
            {
                // Unlink old player
                UnlinkPlayer();

                //Setup linked player 
                _linkedCardID = cardID;

                // The handler is added only when the card is in the cache, but UpdateView runs
                // either way.
                CharacterCard card = CharacterCard.GetCachedCard(_linkedCardID);
                if (card != null)
                {
                    card.OnCardChange += OnCardChanged;
                }

                UpdateView();
            }
        }

        /// <summary>
        /// Link actual already assigned card, useful if card was assigned in inspector.
        /// </summary>
        public void LinkSelf()
        {
            // The ID is passed by value, so it survives even though UnlinkPlayer inside LinkCard
            // resets the field to Undefined before it is stored again. Removing a handler that was
            // never added does nothing for C# events.
            LinkCard(_linkedCardID);
        }

        /// <summary>
        /// Unlink current card, no card will be linked to view.
        /// </summary>
        public void UnlinkPlayer()
        {
            // Unsubscribe from event
            CharacterCard card = CharacterCard.GetCachedCard(_linkedCardID);
            if (card != null)
            {
                card.OnCardChange -= OnCardChanged;
            }

            // After this, UpdateView draws nothing until another card is linked.
            _linkedCardID = CharacterCardID.Undefined;
        }

        /// <summary>
        /// Update view based on currently linked card.
        /// </summary>
        public void UpdateView()
        {
            // Without a linked card and an assigned view nothing is redrawn, and the previous
            // contents stay visible.
            if (_linkedCardID != CharacterCardID.Undefined && View != null)
            {
                // Get player from definition
                var cardDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(_linkedCardID);
                View.AvatarController.SetPlayer(cardDef.AvatarDefinition);

                //Setup border
                if (View.CardBackground != null)
                {
                    View.CardBackground.sprite = Singleton<LeveledCardPresets>.Instance.GetBackgroundSprite(cardDef.Rarity);
                }

                // DetermineState must run before SetState, because SetState chooses what to show
                // from _state.
                CharacterCard card = CharacterCard.GetCachedCard(_linkedCardID);

                //Determine cards state
                DetermineState(card);

                SetState(card);

                View.CardName.text = card.Definition.GetLocalizedName();

                if (View.RarityAnimator == null)
                {
                    Debug.LogWarning("Rarity animator not assigned!");
                }
            }
        }

        #region Help methods

        /// <summary>
        /// Not unlocked gives Locked, and unlocked but not owned gives NonActive. An owned card
        /// gives InTeam when it is the campaign's selected character, otherwise Active.
        /// </summary>
        private void DetermineState(CharacterCard card)
        {
            if (card.Unlocked)
            {
                if (card.Data.Owned)
                {
                    bool isInTeam = IsInTeam();
                    if (isInTeam)
                    {
                        _state = CardState.InTeam;
                    }
                    else
                    {
                        // Active
                        _state = CardState.Active;
                    }
                }
                else
                {
                    // NonActive - can be unlocked
                    _state = CardState.NonActive;
                }
            }
            else
            {
                // Locked - can be unlocked
                _state = CardState.Locked;
            }
        }

        private void SetState(CharacterCard player)
        {

            // Only Active shows the progress bar, and NonActive and Locked hide it. InTeam takes
            // none of these branches and leaves the bar as it is.
            if (_state == CardState.Active)
            {
                if (View.ProgressBar != null)
                {
                    // Set progress towards next level
                    if (CardUpgradeConstants.IsUpgradable(player))
                    {
                        // Progress compares cards owned with the count needed for the next level.
                        // For example, a level-2 card holding 3 cards shows 3 against
                        // GetNeededCardsForLevelUpgrade(3). A card that is not upgradable shows a
                        // full bar instead.
                        int curProgres = player.Data.NumOfCardsOwned;
                        int numOfcardsRequired =
                            CardUpgradeConstants.GetNeededCardsForLevelUpgrade(player.Data.Level + 1);
                        View.ProgressBar.SetupProgressBar(curProgres, numOfcardsRequired, true);
                    }
                    else
                    {
                        //Fill bar to full
                        View.ProgressBar.SetProgressBarToMax();
                    }
                    
                    View.ProgressBar.gameObject.SetActive(true);
                }
            }
            else if (_state == CardState.NonActive)
            {
                // Set ProgressBar to hidden
                if (View.ProgressBar != null)
                {
                    View.ProgressBar.gameObject.SetActive(false);
                }
            }
            else if (_state == CardState.Locked)
            {
                if (View.ProgressBar != null)
                {
                    // Set ProgressBar to hidden
                    View.ProgressBar.gameObject.SetActive(false);
                }
            }

            //Set power number
            if (View.PowerNumberText)
            {
                // Power is TotalPower of the normalized stats for the card's ID at its current
                // level, and it is shown in every state.
                int newPowerNumber = CardUpgradeConstants.GetFootballLevelStatsNormalized(player.Definition.ID, player.Data.Level).TotalPower;
                View.PowerNumberText.SetText(newPowerNumber.ToString());
            }
            else if (View.ProgressBar != null)
            {
                // Without a power text, the progress bar is hidden even for an Active card.
                View.ProgressBar.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Every change type triggers a full redraw, and the arguments are not used.
        /// </summary>
        private void OnCardChanged(CharacterCard player, CardChangeType changeType)
        {

            UpdateView();
        }

        private bool IsInTeam()
        {
            // A card counts as in team only when it is the campaign's selected character; a null
            // selection means no card is in team.
            if (Assets.Scripts.Data.GlobalData.CampaignGlobalData.SelectedCharacter != null
                && Assets.Scripts.Data.GlobalData.CampaignGlobalData.SelectedCharacter.CardID == _linkedCardID)
            {
                return true;
            }

            return false;
        }
       
        #endregion

    }
}

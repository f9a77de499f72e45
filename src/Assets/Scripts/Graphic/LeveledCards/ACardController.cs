/*
 * Drives one card view from the cached card found by the linked ID. LinkCard stores the ID and, on
 * album, team and leagues screens, subscribes to that card's change event. UpdateView then
 * computes a CardState with DetermineState and shows or hides the view's level, progress, lock,
 * new, ready and rarity pieces. A tap goes through OnCardClicked to HighlightCard, which raises
 * the type's highlight signal so every other highlighted card drops its selector. OnEnable and
 * OnDisable attach and detach the tap handler and the select-for-use listener. Opponent cards skip
 * state detection and show only a given level.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// Subclasses supply the card lookup, the two per-type signals, the change-event wiring and
    /// whether the card counts as selected. TSelf is the concrete controller type, so the click
    /// signal can carry it.
    /// </summary>
    public abstract class ACardController<TID, TCard, TSelf> : ParentViewBehaviour, ICardController<TID>, ICardController where TCard : ICard<TID>
    {
        public bool OpponentCard;
        /// <summary>
        /// Defaults to true, so a controller counts as an album card until told otherwise. This
        /// gates highlighting on tap and the change-event subscription.
        /// </summary>
        public bool InAlbum { 
            get
            {
                return _inAlbum;
            }
            set
            {
                _inAlbum = value;
            }
        }

        [Space(5f)]
        public bool InTeam;
        public bool InLeaguesWindow { get; set; }
        /// <summary>
        /// Set on after-level screens: OnEnable attaches no tap handler, and DetermineState never
        /// reports InTeam.
        /// </summary>
        public bool InAfterLevel;
        /// <summary>
        /// Switches UpdateView to SimpleFillData and turns off the legendary shine effects.
        /// </summary>
        public bool SimpleShow;
        public RarityTag Rarity { get; private set; }
        
        [Space(5f)]
        public CardView View;
        
        /// <summary>
        /// Guards against subscribing OnCardClicked twice, which would play the sound and highlight
        /// twice per tap.
        /// </summary>
        protected bool _clickEventAttached;
        protected bool _selectedForGame;
        /// <summary>
        /// True while this card shows its selector and listens to the highlight signal.
        /// </summary>
        protected bool _highlightedInAlbum;
        private bool _inAlbum = true;
        /// <summary>
        /// Level shown for opponent cards in place of the card's own data; SetAsOpponentCard sets
        /// it.
        /// </summary>
        protected int _opponentLevel;
        
        public TID LinkedCardID { get; protected set; }
        /// <summary>
        /// Reads false when the view or its button is missing, and setting it then does nothing.
        /// </summary>
        public bool Interactable
        {
            get => View != null && View.Button != null && View.Button.enabled;
            set
            {
                if(View != null && View.Button != null)
                    View.Button.enabled = value;
            }
        }

        /// <summary>
        /// The field is static in a generic class, so one signal is shared by all controllers with
        /// the same TSelf. Listeners receive the tapped controller itself.
        /// </summary>
        public static Signal<TSelf> SignalOnCardClick => _signalOnCardClick;
        protected static readonly Signal<TSelf> _signalOnCardClick = new Signal<TSelf>();
        protected abstract Signal<TCard> HighlightCardSignal { get; }
        protected abstract Signal<TCard> SelectCardForUseSignal { get; }
        public CardState State = CardState.Locked;
        protected int _qualityValueOverride = -1;

        public void AttachClickEvent()
        {
            if (false == _clickEventAttached)
            {
                View.OnClickEvent += OnCardClicked;
                _clickEventAttached = true;
            }
        }

        public void DeattachClickEvent()
        {
            if (true == _clickEventAttached)
            {
                View.OnClickEvent -= OnCardClicked;
                _clickEventAttached = false;
            }
        }
        
        /// <summary>
        /// Every tap plays the click sound, but only album cards go on to highlight.
        /// </summary>
        public void OnCardClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (InAlbum)
            {
                HighlightCard();
            }
        }

        public void SetAsOpponentCard(int level)
        {
            _opponentLevel = level;
            OpponentCard = true;
        }
        
        /// <summary>
        /// Dispatches the highlight signal before subscribing to it. The dispatch therefore reaches
        /// only cards highlighted earlier, whose OnAnotherCardClicked removes their selector, and
        /// not this one. Highlighting an already highlighted card dispatches again but does not
        /// subscribe a second time.
        /// </summary>
        public void HighlightCard()
        {
            TCard card = GetCachedCard(LinkedCardID);
            HighlightCardSignal.Dispatch(card);
            _signalOnCardClick.Dispatch(GetThis());
            if (false == _highlightedInAlbum)
            {
                if(View.Selector != null)
                    View.Selector.SetActive(true);
                // The first highlight clears the card's new flag, so DetermineState stops picking
                // New for it.
                if(card.IData != null && card.IData.NewCard)
                    card.IData.NewCard = false;
                _highlightedInAlbum = true;
                HighlightCardSignal.AddListener(OnAnotherCardClicked);
            }
        }

        /// <summary>
        /// Unsubscribes first and only then checks the flag.
        /// </summary>
        public void RemoveHighlight()
        {
            HighlightCardSignal.RemoveListener(OnAnotherCardClicked);
            if (true == _highlightedInAlbum)
            {
                _highlightedInAlbum = false;
                if(View.Selector != null)
                    View.Selector.SetActive(false);
            }
        }

        public void LinkSelf()
        {
            LinkCard(LinkedCardID);
        }
        
        /// <summary>
        /// Opponent and after-level cards get no tap handler. The select-for-use listener is added
        /// on every enable and removed in OnDisable, which keeps the two balanced.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (null != View && false == OpponentCard && false == InAfterLevel)
            {
                AttachClickEvent();
            }
            SelectCardForUseSignal.AddListener(OnCardAction);
        }
        
        protected virtual void OnDisable()
        {
            if (null != View)
            {
                DeattachClickEvent();
            }

            if (SelectCardForUseSignal != null)
            {
                SelectCardForUseSignal.RemoveListener(OnCardAction);
            }
        }

        private void OnDestroy()
        {
            UnlinkCard();
        }

        public abstract TCard GetCachedCard(TID cardID);
        public abstract TSelf GetThis();
        public abstract bool IsSelected();

        /// <summary>
        /// Unlinks the previous card first, so its change event no longer redraws this view. The
        /// change event is wired only on album, team and leagues screens; elsewhere the view is
        /// drawn once.
        /// </summary>
        public virtual void LinkCard(TID cardID)
        {
            UnlinkCard();
            LinkedCardID = cardID;
            var card = GetCachedCard(LinkedCardID);
            if(true == InAlbum || true == InTeam || true == InLeaguesWindow)
                if(null != card)
                    LinkCardChangeEvent(card);
            UpdateView(card);
        }

        protected abstract void LinkCardChangeEvent(TCard card);
        protected abstract void UnlinkCardChangeEvent(TCard card);

        /// <summary>
        /// Uses the same screen condition as LinkCard, so it removes the handler LinkCard added. It
        /// resets the ID to default, which UpdateView treats as no card.
        /// </summary>
        public virtual void UnlinkCard()
        {
            if(true == InAlbum || true == InTeam || true == InLeaguesWindow)
            {
                var card = GetCachedCard(LinkedCardID);
                if(null != card)
                    UnlinkCardChangeEvent(card);
            }
            LinkedCardID = default(TID);
        }
        
        /// <summary>
        /// Shows the shadow and the not-found marker and hides everything else: the look of an
        /// empty slot.
        /// </summary>
        public virtual void SetDefaultState()
        {
            if(View.ShadowImage != null)
                View.ShadowImage.gameObject.SetActive(true);
            if(View.LevelTextGO != null)
                View.LevelTextGO.SetActive(false);
            if(View.ProgressBar != null)
                View.ProgressBar.gameObject.SetActive(false);
            if(View.NotFoundGO != null)
                View.NotFoundGO.gameObject.SetActive(true);
            if(View.Selector != null)
                View.Selector.gameObject.SetActive(false);
            if(View.SelectedStateGO != null)
                View.SelectedStateGO.gameObject.SetActive(false);
            if(View.NewGO != null)
                View.NewGO.gameObject.SetActive(false);
            if(View.ReadyToUnlockGO != null)
                View.ReadyToUnlockGO.SetActive(false);
            if(View.LockGO != null)
                View.LockGO.SetActive(false);
            if(View.Shining != null)
                View.Shining.SetActive(false);
            if(View.LegendaryShine != null)
                View.LegendaryShine.SetActive(false);
        }

        /// <summary>
        /// Relies on State having been set by DetermineState first. A StringID of "Undefined" marks
        /// a placeholder card, which keeps its level and progress hidden.
        /// </summary>
        protected virtual void SetState(ICard card)
        {
            bool notFound = card.StringID.Equals("Undefined");
            bool unlocked = this.State != CardState.Locked;

            bool activeState = this.State == CardState.Active || this.State == CardState.InTeam;
            if(View.LevelTextGO != null)
            {
                // The level number is written only for Active and InTeam.
                if(activeState && View.LevelNumText != null)
                {
                    View.LevelNumText.text = card.IData.Level.ToString();
                }
                View.LevelTextGO.SetActive(activeState && !notFound);
            }

            if(View.NotFoundGO != null)
                View.NotFoundGO.gameObject.SetActive(this.State == CardState.NonActive);

            if(View.ProgressBar != null)
            {
                if(unlocked)
                {
                    // Every unlocked state that is not active shows progress toward the next
                    // level, as do active cards that can still upgrade; an active card that cannot
                    // upgrade gets a full bar. Example: at Level 3 with 7 cards owned, the bar
                    // shows 7 out of GetNeededCardsForLevelUpgrade(4).
                    if(CardUpgradeConstants.IsUpgradable(card) || !activeState)
                    {
                        int numOfCardsOwned = card.IData.NumOfCardsOwned;
                        int maxCardsForUpgrade = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(card.IData.Level + 1);
                        // The last argument is false only for ReadyToUnlock.
                        View.ProgressBar.SetupProgressBar(numOfCardsOwned, maxCardsForUpgrade, this.State != CardState.ReadyToUnlock);
                    }
                    else
                    {
                        View.ProgressBar.SetProgressBarToMax();
                    }
                }
                View.ProgressBar.gameObject.SetActive(unlocked && !notFound);
            }
            
            if(View.ShadowImage != null)
                View.ShadowImage.gameObject.SetActive(!unlocked);
            if(View.LockGO != null)
                View.LockGO.gameObject.SetActive(!unlocked);

            if(View.SelectedStateGO != null)
                View.SelectedStateGO.gameObject.SetActive(this.State == CardState.InTeam);

            if(View.ReadyToUnlockGO != null)
                View.ReadyToUnlockGO.SetActive(this.State == CardState.ReadyToUnlock);

            if(View.NewGO)
                View.NewGO.SetActive(this.State == CardState.New);
        }
        
        /// <summary>
        /// Opponent cards skip DetermineState and the per-card SetState, so State keeps whatever it
        /// held before.
        /// </summary>
        public virtual void UpdateView(TCard card)
        {
            TID id = LinkedCardID;
            // A default ID means nothing is linked: the rarity block is skipped, but the
            // leagues-window hiding below still runs.
            var notFoundCard = id.Equals(default(TID));
            if(!OpponentCard)
            {
                DetermineState(card);
                SetState(card);
            }
            
            if(false == notFoundCard && null != View)
            {
                var definition = card.IDefinition;
                if(null == definition)
                {
                    Debug.LogError("No card definition");
                    return;
                }
                Rarity = definition.Rarity;
                if(null != View.CardBackground)
                {
                    View.CardBackground.sprite = LeveledCardPresets.Instance.GetBackgroundSprite(definition.Rarity);
                }
                // The animator index is the rarity's enum value. It is forced to 0 for locked
                // cards outside the leagues window, and in SimpleShow for album cards that are not
                // owned.
                var rarityAnimatorIndex = (int) definition.Rarity;
                if(false == OpponentCard)
                {
                    if(SimpleShow == false)
                    {
                        if(false == card.Unlocked && false == InLeaguesWindow)
                        {
                            rarityAnimatorIndex = 0;
                        }   
                    }
                    else
                    {
                        if(false == card.IData.Owned && InAlbum)
                        {
                            rarityAnimatorIndex = 0;
                        }
                        // SimpleShow draws the card's own level.
                        SimpleFillData(card.IDefinition, card.IData.Level);
                    }
                }
                else
                {
                    if(SimpleShow == false)
                    {
                        SetState(definition, _opponentLevel);
                    }
                    else
                    {
                        SimpleFillData(definition, _opponentLevel);
                    }
                }

                if(null != View.LegendaryShine)
                {
                    View.LegendaryShine.SetActive(definition.Rarity == RarityTag.Legendary && false == SimpleShow);
                }
                if(null != View.Shining)
                {
                    View.Shining.SetActive(definition.Rarity == RarityTag.Legendary && false == SimpleShow);
                }
                if(null != View.RarityAnimator)
                {
                    View.RarityAnimator.SetInteger("Rarity", rarityAnimatorIndex);
                }
            }
            // Runs last, so it overrides whatever SetState showed: leagues cards never show
            // progress, lock, shadow, level or the not-found marker.
            if (InLeaguesWindow)
            {
                if (View.ProgressBar != null)
                    View.ProgressBar.gameObject.SetActive(false);
                if (View.LockGO != null)
                    View.LockGO.gameObject.SetActive(false);
                if (View.ShadowImage != null) 
                    View.ShadowImage.gameObject.SetActive(false);
                if (View.LevelTextGO != null)
                    View.LevelTextGO.gameObject.SetActive(false);
                if (View.NotFoundGO != null) 
                    View.NotFoundGO.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Checks in this order. Unlocked and complete, or a default ID, gives InTeam when selected
        /// in the album outside after-level screens, else Active. Unlocked but incomplete gives New
        /// or ReadyToUnlock, by the new flag, when IsReadyToUpgrade holds, else NonActive. Anything
        /// not unlocked is Locked.
        /// </summary>
        protected void DetermineState(ICard<TID> card)
        {
            if(card.Unlocked && (card.IData.Complete || card.ID.Equals(default(TID))))
            {
                if(IsSelected() && InAlbum && !InAfterLevel)
                {
                    State = CardState.InTeam;
                }
                else
                {
                    State = CardState.Active;
                }
            }
            else
            {
                if(card.Unlocked && !card.IData.Complete)
                {
                    if(CardUpgradeConstants.IsReadyToUpgrade(card))
                    {
                        if(card.IData.NewCard)
                        {
                            State = CardState.New;
                        }
                        else
                        {
                            State = CardState.ReadyToUnlock;
                        }
                    }
                    else
                    {
                        State = CardState.NonActive;    
                    }
                }
                else
                {
                    State = CardState.Locked;
                }
            }
        }

        /// <summary>
        /// Opponent display: no shadow and no not-found marker, the level text shown, and the
        /// number hidden for levels of zero or below.
        /// </summary>
        protected virtual void SetState(ICardDef cardDefinition, int level)
        {
            if(View.ShadowImage != null)
                View.ShadowImage.gameObject.SetActive(false);
            if(View.LevelTextGO != null)
                View.LevelTextGO.SetActive(true);
            if(View.NotFoundGO != null)
                View.NotFoundGO.gameObject.SetActive(false);
            
            if(View.LevelNumText != null)
            {
                if(level > 0)
                {
                    View.LevelNumText.enabled = true;
                    View.LevelNumText.text = level.ToString();    
                }
                else
                {
                    View.LevelNumText.enabled = false;
                }
            }
        }

        /// <summary>
        /// Ignores which card was selected and redraws from the linked card, since selecting any
        /// card can change whether this one is InTeam.
        /// </summary>
        private void OnCardAction(TCard player)
        {
            var card = GetCachedCard(LinkedCardID);
            UpdateView(card);
        }

        /// <summary>
        /// Hides progress and writes the given level. Album cards then reapply the full per-card
        /// state on top, using State from the preceding DetermineState.
        /// </summary>
        protected virtual void SimpleFillData(ICardDef cardDefinition, int level)
        {
            if(View.ProgressBar)
            {
                View.ProgressBar.gameObject.SetActive(false);
            }

            if(View.LevelNumText)
            {
                View.LevelNumText.text = level.ToString();
            }
            if(InAlbum)
            {
                var card = GetCachedCard(LinkedCardID);
                SetState(card);
            }
        }
        
        private void OnAnotherCardClicked(TCard otherCard)
        {
            RemoveHighlight();
        }

        /// <summary>
        /// Redraws for every change type.
        /// </summary>
        protected void OnCardChanged(TCard player, Assets.Scripts.Data.Cards.CardChangeType changeType)
        {
            UpdateView(player);
        }

        protected void HideValue(CardDetailInfoDisplay display)
        {
            if(display)
            {
                display.Set(display.DefaultValue);
            }
        }

        /// <summary>
        /// Explicit implementation, so the interface exposes the component's GameObject.
        /// </summary>
        GameObject ICardController.gameObject => base.gameObject;
    }
}

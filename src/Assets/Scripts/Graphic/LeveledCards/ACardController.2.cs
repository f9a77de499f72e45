/*
 * Base for card tiles that links a view to one card by ID, keeps the view in step with that card,
 * and handles clicks and album highlighting. LinkCard looks the card up through the subclass's
 * GetCachedCard and subscribes to its change event in album, team or leagues contexts. It then
 * calls UpdateView, which runs DetermineState and SetState before applying rarity visuals. Clicks
 * go from View.OnClickEvent to OnCardClicked, which in the album dispatches the highlight signal
 * and the static click signal. A highlighted tile listens on that highlight signal, so the next
 * highlight elsewhere clears it. OnEnable and OnDisable pair the click and select-for-use
 * subscriptions, and OnDestroy undoes them along with the card link.
 */
using System;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Graphics.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// TSelf is the concrete controller type, so GetThis and the static click signal hand listeners
    /// the subclass without casts.
    /// </summary>
    public abstract class ACardController<TID, TCard, TSelf> : ParentViewBehaviour, ICardController<TID>, ICardController
        where TCard : ICard<TID>
    {
        /// <summary>
        /// When true, UpdateView skips DetermineState and SetState(card) and shows _opponentLevel
        /// instead; OnEnable also leaves the click handler unattached.
        /// </summary>
        public bool OpponentCard;

        /// <summary>
        /// Written by DetermineState and read by SetState; it starts as Locked and stays unchanged
        /// for opponent cards.
        /// </summary>
        public CardState State = CardState.Locked;

        /// <summary>
        /// Read here only to decide whether LinkCard and UnlinkCard manage the card change
        /// subscription.
        /// </summary>
        [Space(5)] public bool InTeam;

        /// <summary>
        /// Blocks click attachment in OnEnable and suppresses the InTeam state and the selected
        /// overlay.
        /// </summary>
        public bool InAfterLevel;

        /// <summary>
        /// Routes UpdateView through SimpleFillData and turns off both legendary shine effects.
        /// </summary>
        public bool SimpleShow;

        [Space(5)] public CardView View;

        /// <summary>
        /// Keeps AttachClickEvent and DeattachClickEvent paired, so OnCardClicked is never
        /// subscribed twice or removed when absent.
        /// </summary>
        protected bool _clickEventAttached;

        protected bool _selectedForGame;

        /// <summary>
        /// True while this tile shows its selector and listens on HighlightCardSignal for another
        /// card's highlight.
        /// </summary>
        protected bool _highlightedInAlbum;

        protected int _opponentLevel;

        /// <summary>
        /// Static in a generic class, so each TSelf gets its own signal, shared by every controller
        /// of that type.
        /// </summary>
        protected static readonly Signal<TSelf> _signalOnCardClick = new Signal<TSelf>();

        protected int _qualityValueOverride = -1;

        /// <summary>
        /// Defaults to true, so a new controller highlights on click and subscribes to card changes
        /// until told otherwise.
        /// </summary>
        private bool _inAlbum = true;

        GameObject ICardController.gameObject { get { return gameObject; } }

        public bool InAlbum
        {
            get { return _inAlbum; }
            set { _inAlbum = value; }
        }

        /// <summary>
        /// Leagues tiles keep the change subscription and show their real rarity even when locked,
        /// and UpdateView forces their progress, lock, shadow, not-found and level overlays off.
        /// </summary>
        public bool InLeaguesWindow { get; set; }

        /// <summary>
        /// Set from the definition in UpdateView; it keeps its last value while no card is linked.
        /// </summary>
        public RarityTag Rarity { get; private set; }

        public TID LinkedCardID { get; protected set; }

        /// <summary>
        /// Reads false when View or its button is missing, and setting it then has no effect.
        /// </summary>
        public bool Interactable
        {
            get
            {
                return View != null
                       && View.Button != null
                       && View.Button.enabled;
            }
            set
            {
                if (View != null && View.Button != null)
                {
                    View.Button.enabled = value;
                }
            }
        }

        /// <summary>
        /// HighlightCard dispatches on this signal, and highlighted tiles of the same card type
        /// listen on it.
        /// </summary>
        protected abstract Signal<TCard> HighlightCardSignal { get; }
        /// <summary>
        /// Every enabled tile listens here and redraws its own card whenever it fires.
        /// </summary>
        protected abstract Signal<TCard> SelectCardForUseSignal { get; }
        public static Signal<TSelf> SignalOnCardClick
        {
            get { return _signalOnCardClick; }
        }

        /// <summary>
        /// LinkCard and UnlinkCard test the result for null before touching the change
        /// subscription.
        /// </summary>
        public abstract TCard GetCachedCard(TID cardID);
        public abstract TSelf GetThis();
        protected abstract void LinkCardChangeEvent(TCard card);
        protected abstract void UnlinkCardChangeEvent(TCard card);
        public abstract bool IsSelected();

        public void AttachClickEvent()
        {
            // View must be assigned; OnEnable checks it before calling.
            if (!_clickEventAttached)
            {
                View.OnClickEvent += OnCardClicked;
                _clickEventAttached = true;
            }
        }

        public void DeattachClickEvent()
        {
            if (_clickEventAttached)
            {
                View.OnClickEvent -= OnCardClicked;
                _clickEventAttached = false;
            }
        }

        /// <summary>
        /// Every click plays the sound, but only album tiles go on to highlight.
        /// </summary>
        public virtual void OnCardClicked()
        {
            SoundManager.PlaySFX(Data.SoundModel.Instance.ButtonClick);
            if (InAlbum)
            {
                HighlightCard();
            }
        }

        /// <summary>
        /// Takes effect at the next UpdateView, which then skips own-card state and shows this
        /// level.
        /// </summary>
        public void SetAsOpponentCard(int level)
        {
            _opponentLevel = level;
            OpponentCard = true;
        }

        public virtual void HighlightCard()
        {
            TCard card = GetCachedCard(LinkedCardID);
            // Dispatching before subscribing keeps this tile from clearing itself while any other
            // highlighted tile of this type clears its own highlight. If this tile was already
            // highlighted it is still subscribed, so the dispatch clears it and the block below
            // highlights it again.
            HighlightCardSignal.Dispatch(card);
            _signalOnCardClick.Dispatch(GetThis());
            if (!_highlightedInAlbum)
            {
                if (View.Selector != null)
                {
                    View.Selector.SetActive(true);
                }
                // Opening a card in the album consumes its new flag, and the redraw lets
                // DetermineState drop the New state.
                if (card.IData != null
                    && card.IData.NewCard)
                {
                    card.IData.NewCard = false;
                    UpdateView(card);
                }
                _highlightedInAlbum = true;
                HighlightCardSignal.AddListener(OnAnotherCardClicked);
            }
        }

        public virtual void RemoveHighlight()
        {
            // Unsubscribing before the flag check lets this run on a tile that is not highlighted,
            // as OnDestroy does.
            HighlightCardSignal.RemoveListener(OnAnotherCardClicked);
            if (_highlightedInAlbum)
            {
                _highlightedInAlbum = false;

                if (View.Selector != null)
                {
                    View.Selector.SetActive(false);
                }
            }
        }

        public void LinkSelf()
        {
            // The argument is read before UnlinkCard resets LinkedCardID, so this re-subscribes to
            // the same card and redraws.
            LinkCard(LinkedCardID);
        }

        protected virtual void OnEnable()
        {
            // Opponent and after-level tiles get no click handler, while every tile subscribes to
            // select-for-use.
            if (View != null
                && !OpponentCard
                && !InAfterLevel)
            {
                AttachClickEvent();
            }
            SelectCardForUseSignal.AddListener(OnCardAction);
        }

        protected virtual void OnDisable()
        {
            if (View != null)
            {
                DeattachClickEvent();
            }
            if (SelectCardForUseSignal != null)
            {
                SelectCardForUseSignal.RemoveListener(OnCardAction);
            }
        }

        public virtual void LinkCard(TID cardID)
        {
            // Unlinking first drops the previous card's subscription, so one controller listens to
            // at most one card.
            UnlinkCard();
            LinkedCardID = cardID;
            TCard card = GetCachedCard(LinkedCardID);
            // Outside album, team and leagues contexts the view is drawn once and does not follow
            // later card changes.
            if (InAlbum || InTeam || InLeaguesWindow)
            {
                if (card != null)
                {
                    LinkCardChangeEvent(card);
                }
            }
            UpdateView(card);
        }

        public virtual void UnlinkCard()
        {
            // The same context test as LinkCard decides whether to unsubscribe, so keep InAlbum,
            // InTeam and InLeaguesWindow unchanged while a card is linked.
            if (InAlbum || InTeam || InLeaguesWindow)
            {
                TCard card = GetCachedCard(LinkedCardID);
                if (card != null)
                {
                    UnlinkCardChangeEvent(card);
                }
            }
            // default(TID) marks the tile as having no card, and UpdateView then skips the rarity
            // visuals.
            LinkedCardID = default(TID);
        }

        /// <summary>
        /// Puts the tile in the blank not-found look with shadow and not-found marker on and level,
        /// progress, selection, badges, lock and shine off. Each part is optional, hence the null
        /// checks.
        /// </summary>
        public virtual void SetDefaultState()
        {
            if (View.ShadowImage != null)
            {
                View.ShadowImage.gameObject.SetActive(true);
            }
            if (View.LevelTextGO != null)
            {
                View.LevelTextGO.SetActive(false);
            }
            if (View.ProgressBar != null)
            {
                View.ProgressBar.gameObject.SetActive(false);
            }
            if (View.NotFoundGO != null)
            {
                View.NotFoundGO.gameObject.SetActive(true);
            }
            if (View.Selector != null)
            {
                View.Selector.gameObject.SetActive(false);
            }
            if (View.SelectedStateGO != null)
            {
                View.SelectedStateGO.gameObject.SetActive(false);
            }
            if (View.NewGO != null)
            {
                View.NewGO.gameObject.SetActive(false);
            }
            if (View.ReadyToUnlockGO != null)
            {
                View.ReadyToUnlockGO.SetActive(false);
            }
            if (View.LockGO != null)
            {
                View.LockGO.SetActive(false);
            }
            if (View.Shining != null)
            {
                View.Shining.SetActive(false);
            }
            if (View.LegendaryShine != null)
            {
                View.LegendaryShine.SetActive(false);
            }
        }

        /// <summary>
        /// Applies State, which DetermineState must have set first, to the overlays; the card
        /// supplies level and owned counts.
        /// </summary>
        protected virtual void SetState(ICard card)
        {
            // A card whose StringID is "Undefined" keeps its level text and progress bar hidden.
            bool undefinedState = card.StringID.Equals("Undefined");
            bool videoState = State == CardState.VideoAvailable || State == CardState.VideoUnavailable;
            // Any state but Locked counts as unlocked, and only Active and InTeam show a level.
            bool unlockedState = State != CardState.Locked;
            bool levelState = State == CardState.Active || State == CardState.InTeam;
            bool selectedState = IsSelected() 
                                 && InAlbum 
                                 && !InAfterLevel;
            if (View.LevelTextGO != null)
            {
                if (levelState && View.LevelNumText != null)
                {
                    View.LevelNumText.text = card.IData.Level.ToString();
                }
                View.LevelTextGO.SetActive(levelState && !undefinedState);
            }
            if (View.NotFoundGO != null)
            {
                View.NotFoundGO.gameObject.SetActive(State == CardState.NonActive);
            }
            if (View.ProgressBar != null)
            {
                if (unlockedState)
                {
                    // Progress shows while the card can still be upgraded, or in states without a
                    // level such as New or ReadyToUnlock. A fully upgraded Active card gets a full
                    // bar instead.
                    if (CardUpgradeConstants.IsUpgradable(card) || !levelState)
                    {
                        var currentValue = card.IData.NumOfCardsOwned;
                        var leftToLevel = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(card);
                        View.ProgressBar.SetupProgressBar(currentValue, leftToLevel, 
                            State != CardState.ReadyToUnlock 
                            && State != CardState.New);
                    }
                    else
                    {
                        View.ProgressBar.SetProgressBarToMax();
                    }
                }
                View.ProgressBar.gameObject.SetActive(unlockedState && !undefinedState);
            }
            if (View.ShadowImage != null)
            {
                View.ShadowImage.gameObject.SetActive(!unlockedState);
            }
            if (View.NotFoundBg != null)
            {
                // Shown for unlocked cards still below level 1, except in the ReadyToUnlock and
                // New states.
                View.NotFoundBg.gameObject.SetActive(unlockedState 
                                                     && !undefinedState
                                                     && card.IData.Level < 1
                                                     && State != CardState.ReadyToUnlock
                                                     && State != CardState.New);
            }
            if (View.LockGO != null)
            {
                // The lock is visible only in the Locked state.
                View.LockGO.gameObject.SetActive(!unlockedState && !videoState);
            }
            if (View.SelectedStateGO != null)
            {
                View.SelectedStateGO.gameObject.SetActive(selectedState);
            }
            if (View.ReadyToUnlockGO != null)
            {
                View.ReadyToUnlockGO.SetActive(State == CardState.ReadyToUnlock);
            }
            if (View.VideoAvailableGO != null)
            {
                View.VideoAvailableGO.SetActive(State == CardState.VideoAvailable);
            }
            if (View.VideoUnavailableGO != null)
            {
                View.VideoUnavailableGO.SetActive(State == CardState.VideoUnavailable);
            }
            if (View.NewGO != null)
            {
                View.NewGO.SetActive(State == CardState.New);
            }
        }

        /// <summary>
        /// Own cards get their state recomputed and applied, while opponent cards keep State and
        /// use the level-only overlay. Rarity visuals need a linked ID and a View. A missing
        /// definition logs and returns before the leagues overrides run.
        /// </summary>
        public virtual void UpdateView(TCard card)
        {
            bool undefinedCard = LinkedCardID.Equals(default(TID));
            if (!OpponentCard)
            {
                DetermineState(card);
                SetState(card);
            }

            if (!undefinedCard && View != null)
            {
                var definition = card.IDefinition;
                if (definition == null)
                {
                    Debug.LogError("No card definition");
                    return;
                }

                Rarity = definition.Rarity;
                if (View.CardBackground != null)
                {
                    View.CardBackground.sprite =
                        Singleton<LeveledCardPresets>.Instance.GetBackgroundSprite(definition.Rarity);
                }

                // The animator gets the rarity's enum value, or 0 for a card not yet collected.
                // For example, a locked Legendary outside the leagues window animates as 0 while
                // its background still uses Legendary.
                var rarityVal = (int)definition.Rarity;
                if (!OpponentCard)
                {
                    if (!SimpleShow)
                    {
                        // For non-collected cards
                        if (!card.Unlocked && !InLeaguesWindow)
                        {
                            rarityVal = 0;
                        }
                    }
                    else
                    {
                        // In simple mode an album card counts as uncollected when it is not owned,
                        // whether or not it is unlocked.
                        if (!card.IData.Owned && InAlbum)
                        {
                            rarityVal = 0;
                        }
                        // Show simple info for team selection window
                        SimpleFillData(card.IDefinition, card.IData.Level);
                    }
                }
                else if (!SimpleShow)
                {
                    // Opponent tiles show the fixed level from SetAsOpponentCard, not the player's
                    // data.
                    SetState(definition, _opponentLevel);
                }
                else
                {
                    SimpleFillData(definition, _opponentLevel);
                }
                if (View.LegendaryShine != null)
                {
                    // Shine effects appear only on Legendary cards in the full view.
                    View.LegendaryShine.SetActive(definition.Rarity == RarityTag.Legendary && !SimpleShow);
                }
                if (View.Shining != null)
                {
                    View.Shining.SetActive(definition.Rarity == RarityTag.Legendary && !SimpleShow);
                }
                if (View.RarityAnimator != null)
                {
                    View.RarityAnimator.SetInteger("Rarity", rarityVal);
                }
            }
            // This block runs last, so it overrides whatever SetState showed.
            if (InLeaguesWindow)
            {
                if (View.ProgressBar != null)
                {
                    View.ProgressBar.gameObject.SetActive(false);
                }
                if (View.LockGO != null)
                {
                    View.LockGO.gameObject.SetActive(false);
                }
                if (View.ShadowImage != null)
                {
                    View.ShadowImage.gameObject.SetActive(false);
                }
                if (View.NotFoundBg != null)
                {
                    View.NotFoundBg.gameObject.SetActive(false);
                }
                if (View.LevelTextGO != null)
                {
                    View.LevelTextGO.gameObject.SetActive(false);
                }
                if (View.NotFoundGO != null)
                {
                    View.NotFoundGO.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The check order sets precedence: Locked, then New, ReadyToUnlock, the video states,
        /// NonActive, InTeam and Active.
        /// </summary>
        protected void DetermineState(ICard<TID> card)
        {
            if (!card.Unlocked)
            {
                State = CardState.Locked;
                return;
            }

            var readyToUnlock = CardUpgradeConstants.IsReadyToUpgrade(card);
            // A base level of 0 marks a newly obtained card rather than one that was already
            // levelled.
            var newCard = card.GetBaseLevel() == 0;
            if (card.IData.NewCard)
            {
                // For a card flagged new with base level 2, the card is New whatever else holds.
                // With base level 0 it is New only when incomplete and ready to unlock.
                if ((!card.IData.Complete && readyToUnlock)
                    || !newCard)
                {
                    State = CardState.New;
                    return;
                }
            }
            if (readyToUnlock)
            {
                // A ready card that is already complete skips the video check and falls through to
                // InTeam or Active.
                if (!card.IData.Complete)
                {
                    State = CardState.ReadyToUnlock;
                    return;
                }
            }
            else if (card.IDefinition.VideoCost > 0)
            {
                // Reached only when the card is not ready. A card with a video cost shows the
                // shared remaining-video count, so 0 left gives VideoUnavailable.
                var remaining = GlobalData.ApplicationData.AlbumCardVideosRemaining;
                if (remaining > 0)
                {
                    State = CardState.VideoAvailable;
                }
                else
                {
                    State = CardState.VideoUnavailable;
                }
                return;
            }

            // An incomplete card with a real ID is NonActive, and complete cards are InTeam when
            // selected in the album, otherwise Active.
            if (!card.IData.Complete && !card.ID.Equals(default(TID)))
            {
                State = CardState.NonActive;
            }
            else if (IsSelected() && InAlbum && !InAfterLevel)
            {
                State = CardState.InTeam;
            }
            else
            {
                State = CardState.Active;
            }
        }

        /// <summary>
        /// Opponent overlay: clears the shadow and not-found parts and keeps the level container
        /// visible. The number itself is hidden for a level of 0 or below.
        /// </summary>
        protected virtual void SetState(ICardDef cardDefinition, int level)
        {
            if (View.ShadowImage != null)
            {
                View.ShadowImage.gameObject.SetActive(false);
            }
            if (View.NotFoundBg != null)
            {
                View.NotFoundBg.gameObject.SetActive(false);
            }
            if (View.LevelTextGO != null)
            {
                View.LevelTextGO.SetActive(true);
            }
            if (View.NotFoundGO != null)
            {
                View.NotFoundGO.gameObject.SetActive(false);
            }
            if (View.LevelNumText != null)
            {
                if (level > 0)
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
        /// The argument is ignored, and the tile re-reads its own card so selection-dependent
        /// overlays follow the new choice.
        /// </summary>
        private void OnCardAction(TCard player)
        {
            TCard card = GetCachedCard(LinkedCardID);
            UpdateView(card);
        }

        /// <summary>
        /// Hides progress and writes the given level. In the album it also applies the full state
        /// overlay, which can switch the progress bar back on for unlocked cards.
        /// </summary>
        protected virtual void SimpleFillData(ICardDef cardDefinition, int level)
        {
            if (View.ProgressBar)
            {
                View.ProgressBar.gameObject.SetActive(false);
            }
            if (View.LevelNumText)
            {
                View.LevelNumText.text = level.ToString();
            }
            if (InAlbum)
            {
                TCard card = GetCachedCard(LinkedCardID);
                SetState(card);
            }
        }

        private void OnAnotherCardClicked(TCard otherCard)
        {
            RemoveHighlight();
        }

        /// <summary>
        /// Every change type leads to a full redraw.
        /// </summary>
        protected void OnCardChanged(TCard player, CardChangeType changeType)
        {
            UpdateView(player);
        }

        /// <summary>
        /// Resets the display to its DefaultValue and skips a missing display.
        /// </summary>
        protected void HideValue(CardDetailInfoDisplay display)
        {
            if (display)
            {
                display.Set(display.DefaultValue);
            }
        }

        /// <summary>
        /// Undoes the click handler, the highlight listener and the card change subscription.
        /// </summary>
        private void OnDestroy()
        {
            base.OnDestroy();
            DeattachClickEvent();
            RemoveHighlight();
            UnlinkCard();
        }
    }
}

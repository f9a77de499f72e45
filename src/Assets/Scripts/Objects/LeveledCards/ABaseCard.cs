/*
 * Wraps each card ID in one cached object that joins the card's static definition with its
 * per-player data and passes data change events on to listeners. GetCachedCard builds cards lazily
 * from an enum name and keeps one instance per name in a static dictionary, which exists
 * separately for each closed generic type. Initialize looks up the definition and cached data and
 * subscribes to data changes. AddCards and UnlockAndAddCards go through this cache to mark
 * ownership, flag new cards for hints and raise counts. ClearCachedCard empties the cache, and
 * optionally the data cache, so later lookups rebuild fresh objects.
 */
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    using Data.Cards;
    using strange.extensions.signal.impl;
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// Abstract class defining specific leveled card. 
    /// </summary>
    /// <typeparam name="TID">ID type of the card.</typeparam>
    /// <typeparam name="TDef">Defenition type of the card.</typeparam>
    /// <typeparam name="TData">Data type of the card.</typeparam>
    public abstract class ABaseCard<TID, TDef, TData, TSelf> : ICard<TID>, ICard
        where TDef : ABaseCardDefinition<TID, TDef>, ICardDef
        where TData : ABaseCardData<TID, TData>, ICardData, new()
        where TSelf : ABaseCard<TID, TDef, TData, TSelf>, ICard<TID>, new()
    {
        /// <summary>
        /// If this card is unlocked (as a result of reward or premium buy).
        /// </summary>
        public bool JustUnlockedFlag = false;

        /// <summary>
        /// Handlers receive the card itself, typed as the concrete subclass, together with the
        /// change kind passed on from its data.
        /// </summary>
        public delegate void CardChangeAction(TSelf player, CardChangeType changeType);

        public delegate void LockChangeAction();

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each card kind has its
        /// own pair of signals, shared by all of its cards.
        /// </summary>
        protected static readonly Signal<TSelf> _signalOnCardHighlightedInAlbum = new Signal<TSelf>();
        protected static readonly Signal<TSelf> _signalOnCardSelectedForUse = new Signal<TSelf>();

        /// <summary>
        /// Backs LockedState; IsUnlocked compares it only against CardLockState.Unlocked.
        /// </summary>
        protected CardLockState _lockedState;

        /// <summary>
        /// Keyed by the ID's enum name, so the TID overload and the string overload of
        /// GetCachedCard share entries; stays null until the first lookup creates it.
        /// </summary>
        protected static Dictionary<string, TSelf> _cachedCards;

        /// <summary>
        /// Whether this specific card is unlocked or not. 
        /// </summary>
        public abstract bool Unlocked { get; }

        /// <summary>
        /// Protected constructor for subclasses.
        /// </summary>
        protected ABaseCard()
        {
        }

        /// <summary>
        /// ID of the card. 
        /// </summary>
        public TID ID { get; protected set; }

        /// <summary>
        /// StringID of the card. 
        /// </summary>
        public string StringID
        {
            get { return ID.ToString(); }
        }

        /// <summary>
        /// Static defenition of this card.
        /// </summary>
        public TDef Definition { get; protected set; }

        /// <summary>
        /// Static defenition of this card.
        /// </summary>
        public ICardDef IDefinition
        {
            get { return Definition; }
        }

        /// <summary>
        /// Data of this card.
        /// </summary>
        public TData Data { get; protected set; }

        /// <summary>
        /// Data of this card.
        /// </summary>
        public ICardData IData
        {
            get { return Data; }
        }

        public CardLockState LockedState
        {
            get { return _lockedState; }
            protected set { _lockedState = value; }
        }

        /// <summary>
        /// Event triggered when Lock status is changed.
        /// </summary>
        public event LockChangeAction OnLockChanged;

        /// <summary>
        /// Event triggered when Card status is changed.
        /// </summary>
        public event CardChangeAction OnCardChange;

        /// <summary>
        /// Signal that some specific card was highlighted/selected in album view.
        /// </summary>
        public static Signal<TSelf> SignalOnCardHighlightedInAlbum
        {
            get { return _signalOnCardHighlightedInAlbum; }
        }

        /// <summary>
        /// Signal that some specific card was selected for use in single match.
        /// </summary>
        public static Signal<TSelf> SignalOnCardSelectedForUse
        {
            get { return _signalOnCardSelectedForUse; }
        }

        /// <summary>
        /// Checks if card is in some of these unlocked states.
        /// </summary>
        public bool IsUnlocked()
        {
            // True only for the Unlocked value; every other state counts as locked here.
            return _lockedState == CardLockState.Unlocked;
        }

        /// <summary>
        /// Initializes card with given Id.
        /// </summary>
        /// <param name="id">Id of card characterType</param>
        public void Initialize(TID id)
        {
            // Resets the unlock flag, then binds the definition and data; GetCardDefinition
            // returns null for an ID that was never registered, so Definition can be null.
            this.ID = id;
            JustUnlockedFlag = false;
            this.Definition = ABaseCardDefinition<TID, TDef>.GetCardDefinition(this.ID);
            this.Data = ABaseCardData<TID, TData>.GetCachedCardData(id);
            // Data must be fetched before subscribing. Every call to Initialize adds one more
            // handler to the data's event, and GetCachedCard calls it only once, for a newly built
            // card.
            this.Data.OnDataChanged += OnCardDataChange;
        }

        /// <summary>
        /// Passes data changes on so listeners can subscribe to the card instead of to its data.
        /// </summary>
        private void OnCardDataChange(TData cardData, CardChangeType changeType)
        {
            DispatchCardChange(changeType);
        }

        private void DispatchCardChange(CardChangeType changeType)
        {
            if (OnCardChange != null)
            {
                // Cards built by GetCachedCard are created as new TSelf, so the cast yields that
                // same object; listeners are called only when at least one is attached.
                OnCardChange(this as TSelf, changeType);
            }
        }


        // Overall card stuff

        /// <summary>
        /// Gets player card by Id.
        /// </summary>
        public static TSelf GetCachedCard(string cardID)
        {
            if (_cachedCards == null)
            {
                _cachedCards = new Dictionary<string, TSelf>();
            }

            TSelf card;
            // A hit returns the shared instance, so every caller sees the same data and events for
            // one ID.
            if (_cachedCards.ContainsKey(cardID))
            {
                _cachedCards.TryGetValue(cardID, out card);
                return card;
            }

            // Enum.Parse requires TID to be an enum and throws ArgumentException for a name the
            // enum does not define.
            TID id = (TID)Enum.Parse(typeof(TID), cardID);
            card = new TSelf();
            card.Initialize(id);
            // Stored only after Initialize returns, so a failing initialization leaves no entry
            // behind.
            _cachedCards[cardID] = card;
            return card;
        }

        public static TSelf GetCachedCard(TID id)
        {
            // Uses the enum's ToString name, which matches the string key.
            return GetCachedCard(id.ToString());
        }

        /// <summary>
        /// Later lookups build new card objects, and listeners attached to the old objects do not
        /// move over to them. With withData the data cache is cleared as well, so rebuilt cards
        /// also get freshly created data.
        /// </summary>
        public static void ClearCachedCard(bool withData = true)
        {
            if (_cachedCards != null)
            {
                foreach (ABaseCard<TID, TDef, TData, TSelf> cachedCard in _cachedCards.Values)
                {
                    cachedCard.Data.OnDataChanged -= cachedCard.OnCardDataChange;
                }
                _cachedCards.Clear();
            }

            if (withData)
            {
                ABaseCardData<TID, TData>.ClearCachedData();
            }
        }

        /// <summary>
        /// Unlocks specific cards.
        /// </summary>
        /// <param name="cards">List of card characterType to unlock.</param>
        public static void UnlockAndAddCards<TCardAmount>(List<TCardAmount> cards) where TCardAmount : BaseCardAmount<TID>
        {
            // Walks the caller's list and edits its entries in place.
            for (int i = 0; i < cards.Count; i++)
            {
                var baseCard = cards[i];
                var card = GetCachedCard(baseCard.CardID);
                // Read before AddCards sets Owned, to tell whether this add is the card's first.
                bool unlockedStart = !card.Data.Owned;
                // Passes false so AddCards skips saving the hint data once for each card.
                AddCards(baseCard.CardID, baseCard.Value, false);
                // Example: a card not yet owned with Value 3 gets 3 cards added, and its list
                // entry then reads 4 for display; the extra one is never added to the inventory.
                if (unlockedStart)
                {
                    //If the card was not unlocked, add up one more to show it as a special earn.
                    cards[i].Value++;
                }
            }

            // One notification after the whole batch, not one per card.
            ABaseCardData<TID, TData>.SignalNotifyChange.Dispatch();
        }

        /// <summary>
        /// Unlocks cards if needed and adds cards to the Player Inventory.
        /// </summary>
        /// <param name="cardID">Id of card character type to unlock.</param>
        /// <param name="save">Whether it should be saved or not.</param>
        public static bool AddCards(TID cardID, int numOfCards, bool save = true)
        {
            // A card not yet cached is built here, so its TID goes through ToString and back
            // through Enum.Parse.
            TSelf card = GetCachedCard(cardID);
            TData cardData = card.Data;
            if (cardData != null)
            {
                // Only the first add sets ownership and raises the new-card hint; later adds only
                // raise the count.
                if (!cardData.Owned)
                {
                    cardData.Owned = true;
                    // The two default IDs become owned silently, with no new-card mark and no
                    // hint.
                    if (cardID.ToString() != CardIDUtils.Default &&
                        cardID.ToString() != CardIDUtils.DefaultSecond)
                    {
                        cardData.NewCard = true;
                        GlobalData.HintsData.NewPlayerInCollection = true;
                        if (save)
                            GlobalData.HintsDS.Save();
                    }
                }

                // A negative level is raised to 0 on every add, whether or not the card was owned
                // before.
                if (cardData.Level < 0)
                {
                    cardData.Level = 0;
                }

                // The amount is added without a check, so a negative numOfCards lowers the count.
                cardData.NumOfCardsOwned += numOfCards;
                return true;
            }

            // Returned only when the card has no data, and nothing is changed in that case.
            return false;
        }

        /// <summary>
        /// Returns the current quality of this card.
        /// </summary>
        public virtual int GetQuality()
        {
            // The base version always returns 0; subclasses may override it.
            var qaulity = 0;
            return qaulity;
        }

        public static int GetNumOfOwnedCards()
        {
            // Returns 0 while no definition array has been assigned.
            if (ABaseCardDefinition<TID, TDef>.Definitions == null)
            {
                return 0;
            }
            var count = 0;
            // Counts over the definitions, not over the card cache, so owned data for an ID
            // without a definition is not counted and null entries are skipped.
            foreach (var def in ABaseCardDefinition<TID, TDef>.Definitions)
            {
                if (def == null)
                {
                    continue;
                }

                TID id = def.ID;
                var cardData = ABaseCardData<TID, TData>.GetCachedCardData(id);
                if (cardData != null && cardData.Owned)
                {
                    count++;
                }
            }
            return count;
        }
    }
}

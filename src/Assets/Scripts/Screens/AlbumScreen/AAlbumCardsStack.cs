/*
 * Base for one album tab of cards. Subclasses supply every card ID and the cached card data for an
 * ID. The base binds one controller per ID and keeps an ID-to-controller lookup. UpdateCardsState
 * binds the controllers on first use, or again whenever AttachedCards is null or empty, and then
 * sorts and refreshes them. GetCardControllerByID only finds cards after that binding has
 * happened. The comparison methods order cards as follows: cards with the default ID first, then
 * unlocked cards, then locked ones, each group with its own rarity and level rules.
 */
using System.Collections.Generic;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
    {

    /// <summary>
    /// Base class for album card stacks.
    /// Concrete implementation is needed for each CardTemplate type.
    /// </summary>
    /// <typeparam name="TCtrl">The concrete type of CardController to use.</typeparam>
    public abstract partial class AAlbumCardsStack<TID, TCtrl> : MonoBehaviour, IAlbumCardsStack
        where TCtrl : MonoBehaviour, ICardController<TID>
        {
            [Space(5)]
            public TextMeshProUGUI CardStats;
            /// <summary>
            /// InitializeCards passes the ID count to PrepareAttachedCardsCount before indexing
            /// AttachedCards[i], so it relies on the list then holding at least that many
            /// controllers.
            /// </summary>
            public List<TCtrl> AttachedCards { get; private set; }
            public abstract AlbumTab TabToDisplayIn { get; }

            private bool _initialized;

            /// <summary>
            /// Filled by InitializeCards. Dictionary.Add throws ArgumentException if the same ID
            /// arrives twice.
            /// </summary>
            private readonly Dictionary<TID, TCtrl> _cardControllerByCardID = new Dictionary<TID, TCtrl>();

            public void UpdateCardsState()
            {
                // Binding happens on the first call or when no controllers are attached; every
                // call then sorts and refreshes.
                if (!_initialized || AttachedCards == null || AttachedCards.Count < 1)
                {
                    InitializeCards();
                }

                SortAndRefreshCards();
            }

            public abstract void HighlightSelectedCard();

            private void InitializeCards()
            {
                List<TID> cardIDs = GetAllAvailableCardIDs();

                PrepareAttachedCardsCount(cardIDs.Count);

                for (int i = 0; i < cardIDs.Count; i++)
                {
                    AttachedCards[i].LinkCard(cardIDs[i]);
                    _cardControllerByCardID.Add(cardIDs[i], AttachedCards[i]);
                }

                _initialized = true;
            }

            /// <summary>
            /// Sums (Level - 1) over owned cards that have data, so a level-1 card adds nothing.
            /// For example, owned cards at levels 1, 3 and 4 give 0 + 2 + 3 = 5.
            /// </summary>
            public int GetNumOfUpgrades()
            {
                int numUpgrades = 0;
                for (int i = 0; i < AttachedCards.Count; i++)
                {
                    ICard card = GetCachedCard(AttachedCards[i].LinkedCardID);
                    if (card.IData != null)
                    {
                        if (card.IData.Owned)
                            numUpgrades += card.IData.Level - 1;
                    }
                }
                return numUpgrades;
            }


            private bool IsHideWhenLocked(ICard card)
            {
                return card.IDefinition.Rarity == Objects.LeveledCards.Presets.RarityTag.Hero;
            }

            /// <summary>
            /// A negative result puts a first. A card whose ID equals default(TID) goes ahead of
            /// one that does not. After that, cards that are Unlocked or owned come before locked
            /// ones.
            /// </summary>
            private int SortCards(ICard<TID> a, ICard<TID> b)
            {
                if (a.ID.Equals(default(TID)) && !b.ID.Equals(default(TID)))
                    return -1;

                if (b.ID.Equals(default(TID)))
                    return a.ID.Equals(default(TID)) ? 0 : 1;

                // Reads IData without a null check, so every compared card with a non-default ID
                // must have data.
                bool aUnlocked = a.Unlocked || a.IData.Owned;
                bool bUnlocked = b.Unlocked || b.IData.Owned;

                if (aUnlocked != bUnlocked)
                {
                    return aUnlocked ? -1 : 1;
                }

                if (aUnlocked)
                    return SortUnlockedCards(a, b);
                return SortLockedCards(a, b);

            }

            private int SortUnlockedCards(ICard a, ICard b)
            {
                // Unlocked cards that are Complete, or that hold at least the count needed for the
                // level-1 upgrade, form the first group. Within it, rarity runs descending; the
                // other unlocked cards run ascending by rarity.
                bool aMaxOrEnoughCards = a.IData.Complete || a.IData.NumOfCardsOwned >= CardUpgradeConstants.GetNeededCardsForLevelUpgrade(1);
                bool bMaxOrEnoughCards = b.IData.Complete || b.IData.NumOfCardsOwned >= CardUpgradeConstants.GetNeededCardsForLevelUpgrade(1);

                if (aMaxOrEnoughCards != bMaxOrEnoughCards)
                {
                    return aMaxOrEnoughCards ? -1 : 1;
                }

                if (aMaxOrEnoughCards)
                {
                    // desceding
                    return CompareCardDescedinglyByRarityBeforeAviable(a, b);
                }
                else
                {
                    // ascending
                    return CompareByRarityAscendinglyBeforeAviable(a, b);
                }

            }

            private int CompareCardDescedinglyByRarityBeforeAviable(ICard a, ICard b)
            {
                // Comparing b to a reverses the order, so higher Rarity values come first. Ties go
                // to the higher AvailableFromLvl first.
                int compareResult = b.IDefinition.Rarity.CompareTo(a.IDefinition.Rarity);
                if (compareResult == 0)
                {
                    compareResult = b.IDefinition.AvailableFromLvl.CompareTo(a.IDefinition.AvailableFromLvl);

                }
                return compareResult;
            }

            private int CompareByRarityAscendinglyBeforeAviable(ICard a, ICard b)
            {
                // ascending
                int compareResult = a.IDefinition.Rarity.CompareTo(b.IDefinition.Rarity);
                if (compareResult == 0)
                {
                    // Even in the ascending rarity order, ties are broken by AvailableFromLvl
                    // descending.
                    compareResult = b.IDefinition.AvailableFromLvl.CompareTo(a.IDefinition.AvailableFromLvl);

                }
                return compareResult;
            }

            private int SortLockedCards(ICard a, ICard b)
            {
                // ascending

                int compareResult = a.IDefinition.AvailableFromLvl.CompareTo(b.IDefinition.AvailableFromLvl);
                if (compareResult == 0)
                {
                    compareResult = a.IDefinition.Rarity.CompareTo(b.IDefinition.Rarity);
                }
                return compareResult;
            }

            // Searches the card with the given id, returns null if not found.
            public TCtrl GetCardControllerByID(TID cardID)
            {
                // Returns null for any ID that was never bound, including every ID before the
                // first UpdateCardsState.
                if (_cardControllerByCardID == null || !_cardControllerByCardID.ContainsKey(cardID))
                    return null;

                return _cardControllerByCardID[cardID];
            }

            /// <summary>
            /// Should get a list of all available card ids.
            /// </summary>
            protected abstract List<TID> GetAllAvailableCardIDs();

            protected abstract ICard<TID> GetCachedCard(TID cardID);

            /// <summary>
            /// Explicit interface member that exposes the component's GameObject through
            /// IAlbumCardsStack, so ChangeTab can activate and deactivate it.
            /// </summary>
            GameObject ICardsStack.gameObject => gameObject;
        }
    }

/*
 * Wraps a persisted card record (CardDataSO) in a typed, cached object that raises change
 * notifications. GetCachedCardData creates one instance per ID and calls LoadCard on it. LoadCard
 * takes the record from the PlayFab inventory server once that server has loaded, and otherwise
 * from the local CardsSO store, which creates records on demand. The setters write into that
 * shared record and fire OnDataChanged, SignalNotifyChange and, on certain transitions,
 * SignalNewCardAdded or OnNewStateCancel. Any property read before LoadCard runs throws, because
 * DataSO is still null.
 */
using System;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.Cards
{
    /// <summary>
    /// TSelf is the concrete subclass, which lets events and the cache be typed to it. The
    /// (TSelf)(object)this casts rely on each subclass passing itself as TSelf, as
    /// AccessoryCardData, HatCardData and CharacterCardData do.
    /// </summary>
    public abstract class ABaseCardData<TID, TSelf> : ICardData
        where TSelf : ABaseCardData<TID, TSelf>, ICardData, new()
    {
        /// <summary>
        /// Static members of a generic class exist once per closed type. Each card kind therefore
        /// has its own signals, its own OnNewStateCancel event and its own cache.
        /// </summary>
        private static readonly Signal<TSelf> _signalNewCardAdded = new Signal<TSelf>();
        /// <summary>
        /// Dispatched with no arguments when NumOfCardsOwned or Level changes, so listeners must
        /// re-read whatever state they need.
        /// </summary>
        public static readonly Signal SignalNotifyChange = new Signal();

        [UnityEngine.SerializeField]
        public int NumOfCardsOwned
        {
            get
            {
                return DataSO.NumOfCards;
            }
            set
            {
                // Writing the value that is already stored does nothing, so redundant assignments
                // fire no events.
                if (DataSO.NumOfCards != value)
                {
                    DataSO.NumOfCards = value;
                    DipatchChangeEvent(CardChangeType.NumOfCards);
                    SignalNotifyChange.Dispatch();
                }
            }
        }

        /// <summary>
        /// This is a per-instance event. Because GetCachedCardData returns one shared instance per
        /// ID, every subscriber to that instance sees each change made through it.
        /// </summary>
        public event DataChangedAction OnDataChanged;

        [UnityEngine.SerializeField]
        public int Level
        {
            get
            {
                return DataSO.Level;
            }
            set
            {
                if (DataSO.Level != value)
                {
                    DataSO.Level = value;
                    DipatchChangeEvent(CardChangeType.Level);
                    // A level change also reports Quality, so listeners that filter on Quality
                    // still update when a card levels up.
                    DipatchChangeEvent(CardChangeType.Quality);
                    SignalNotifyChange.Dispatch();
                }
            }
        }

        /// <summary>
        /// A level of 0 or below counts as not complete.
        /// </summary>
        public bool Complete
        {
            get
            {
                return DataSO.Level > 0;
            }
        }

        [UnityEngine.SerializeField]
        public bool Owned
        {
            get
            {
                return DataSO.Own;
            }
            set
            {
                if (DataSO.Own != value)
                {
                    DataSO.Own = value;
                    DipatchChangeEvent(CardChangeType.Own);
                    // SignalNewCardAdded fires only when ownership goes from false to true. Both
                    // directions raise OnDataChanged, and neither dispatches SignalNotifyChange.
                    if (DataSO.Own)
                    {
                        SignalNewCardAdded.Dispatch((TSelf)(object)this);
                    }
                }
            }
        }

        public bool NewCard
        {
            get
            {
                return DataSO.New;
            }
            set
            {
                if (DataSO.New != value)
                {
                    DataSO.New = value;
                    DipatchChangeEvent(CardChangeType.NewCard);
                    // Clearing the new flag also raises the static OnNewStateCancel, while setting
                    // it to true raises only OnDataChanged.
                    if (!value)
                    {
                        DispatchNewStateCancelEvent();
                    }
                }
            }
        }

        public string CardFullID { get; protected set; }
        public CardDataSO DataSO { get; private set; }

        /// <summary>
        /// cardId.ToString() becomes CardFullID and is the key for the local store, so for an enum
        /// ID the member name is the key. The inventory lookup, by contrast, receives the TID
        /// itself.
        /// </summary>
        public void LoadCard(TID cardId)
        {
            CardFullID = cardId.ToString();

            // The record source is chosen only at load time. An instance loaded before the
            // inventory was ready keeps its local record until the cache is cleared and the card
            // is loaded again.
            if (Assets.Scripts.Playfab.InventoryServer.Instance.Loaded)
            {
                DataSO = Assets.Scripts.Playfab.InventoryServer.Instance.GetLoadedCards(cardId);
            }
            else
            {
                CardsSO cards = GlobalData.LeveledCardsData;
                DataSO = cards.GetSO(CardFullID);
            }

            // Reports All so that any attached listener refreshes every field. When LoadCard is
            // called from GetCachedCardData, the instance is brand new and has no subscribers yet.
            DipatchChangeEvent(CardChangeType.All);
        }


        public static event NewAtributChangeAction OnNewStateCancel;

        public delegate void DataChangedAction(TSelf data, CardChangeType changeType);

        public delegate void NewAtributChangeAction(TSelf data);

        protected void DipatchChangeEvent(CardChangeType changeType)
        {
            if (OnDataChanged != null)
            {
                OnDataChanged((TSelf)(object)this, changeType);
            }
        }

        protected void DispatchNewStateCancelEvent()
        {
            if (OnNewStateCancel != null)
            {
                OnNewStateCancel((TSelf)(object)this);
            }
        }

        public static Signal<TSelf> SignalNewCardAdded
        {
            get { return _signalNewCardAdded; }
        }

        protected ABaseCardData()
        {
        }

        /// <summary>
        /// Created lazily on the first lookup. ClearCachedData empties it but keeps the dictionary
        /// object.
        /// </summary>
        private static System.Collections.Generic.Dictionary<TID, TSelf> _cachedCardData;

        public static TSelf GetCachedCardData(TID id)
        {
            if (_cachedCardData == null)
            {
                _cachedCardData = new System.Collections.Generic.Dictionary<TID, TSelf>();
            }

            TSelf ret;
            // On a miss, a new instance is built with the parameterless constructor that the new()
            // constraint guarantees, then loaded and stored, so later calls for the same ID return
            // that same object.
            if (_cachedCardData.ContainsKey(id))
            {
                _cachedCardData.TryGetValue(id, out ret);
            }
            else
            {
                ret = new TSelf();
                ret.LoadCard(id);
                _cachedCardData[id] = ret;
            }

            return ret;
        }

        /// <summary>
        /// Clearing drops the cached wrappers but leaves their event subscribers and the CardDataSO
        /// records untouched. The next lookup reloads, using the inventory if it has since loaded.
        /// </summary>
        public static void ClearCachedData()
        {
            if (_cachedCardData != null)
            {
                _cachedCardData.Clear();
            }
        }
    }

    namespace Display
    {
        public class CardDataDisplay : UnityEngine.MonoBehaviour
        {
        }
    }

    public class CardsSO
    {
        readonly System.Collections.Generic.Dictionary<string, CardDataSO> _dataDictionary = new System.Collections.Generic.Dictionary<string, CardDataSO>();

        /// <summary>
        /// Returns the stored record for cardID. On the first request it creates an empty record
        /// with only ID set, so this never returns null and repeated IDs get the same object.
        /// </summary>
        public CardDataSO GetSO(string cardID)
        {
            CardDataSO ret;

            if (!_dataDictionary.TryGetValue(cardID, out ret))
            {
                ret = new CardDataSO();
                ret.ID = cardID;
                _dataDictionary.Add(cardID, ret);
            }

            return ret;
        }
    }

    /// <summary>
    /// This plain record is shared by reference between the store and the card wrappers. Writing
    /// its fields directly bypasses the change events that ABaseCardData raises.
    /// </summary>
    [Serializable]
    public class CardDataSO
    {
        /// <summary>
        /// Full card id
        /// </summary>
        public string ID;
        /// <summary>
        /// Is cards new state
        /// </summary>
        public bool New;
        /// <summary>
        /// Do we own any of the cards
        /// </summary>
        public bool Own;
        /// <summary>
        /// Number of unused cards currently
        /// </summary>
        public int NumOfCards;
        /// <summary>
        /// Current Level
        /// </summary>
        public int Level;
    }
}

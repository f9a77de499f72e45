/*
 * Holds the static, designer-set definitions of one card kind as ScriptableObjects, each with a
 * rarity, an availability level and a localized name term. A static array supplies all
 * definitions, and Initialize indexes it by ID into a dictionary and an ordered ID list, which
 * GetCardDefinition and GetAllAvailableCardIDs read. These statics exist separately for each
 * closed generic type. SetNewDefinitions swaps the array and rebuilds both indexes.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
using I2.Loc;
using System;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Data.Character;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// Definition of some leveled card.
    /// </summary>
    /// <typeparam name="TID">ID type of the card.</typeparam>
    /// <typeparam name="TSelf">Defenition type of the card.</typeparam>
    public abstract class ABaseCardDefinition<TID, TSelf> : ScriptableObject, ICardDef<TID>, ICardDef
        where TSelf : ABaseCardDefinition<TID, TSelf>
    {
        /// <summary>
        /// Filled on the first read of NameTerm and kept, so a later change of ID does not change
        /// the term.
        /// </summary>
        private string _nameTerm;

        /// <summary>
        /// Rarity of this card.
        /// </summary>
        public RarityTag RT;

        /// <summary>
        /// Definition of all available cards.
        /// </summary>
        [SerializeField] protected static TSelf[] _cardDefinitions;

        [System.NonSerialized]
        private static readonly Dictionary<TID, TSelf> _cardDictionary = new Dictionary<TID, TSelf>();

        /// <summary>
        /// Null until Initialize runs, so GetAllAvailableCardIDs returns null before then; after
        /// that it follows the array's order.
        /// </summary>
        [NonSerialized] private static List<TID> _availableCardIDs;

        protected ABaseCardDefinition()
        {
        }

        /// <summary>
        /// Localized name term.
        /// </summary>
        public string NameTerm
        {
            // Example: an ID whose ToString is X yields FPFLPlayers/X.
            get { return _nameTerm ?? (_nameTerm = "FPFLPlayers/" + ID); }
        }

        /// <summary>
        /// Id of this card.
        /// </summary>
        public TID ID { get; set; }

        /// <summary>
        /// Set minimum level that this card is available in shop for regular coin prices.
        /// After that, only thought multiple coin buy or shop only g's coin price.
        /// </summary>
        public int AvailableFromLvl { get; set; }

        /// <summary>
        /// Rarity of this card.
        /// </summary>
        public RarityTag Rarity
        {
            get { return RT; }
            set { RT = value; }
        }

        /// <summary>
        /// Get Localized name NameTerm.
        /// </summary>
        /// <returns></returns>
        public string GetLocalizedName()
        {
            // Looks the term up in I2 Localization's currently selected language.
            return LocalizationManager.GetTranslation(NameTerm);
        }

        /// <summary>
        /// Get all definitions of this type.
        /// </summary>
        public static TSelf[] Definitions => _cardDefinitions;

        /// <summary>
        /// Get definition of a card with specific id.
        /// </summary>
        /// <param name="id">ID of card.</param>
        /// <returns></returns>
        public static TSelf GetCardDefinition(TID id)
        {
            // Returns null for an ID that was not in the array at the last Initialize, and for
            // every ID before any Initialize.
            if (_cardDictionary.TryGetValue(id, out var def))
            {
                return def;
            }

            return null;
        }

        public static List<TID> GetAllAvailableCardIDs() => _availableCardIDs;

        public static void Initialize()
        {
            // Needs _cardDefinitions to be set; a null array or a null entry throws, and
            // Dictionary.Add throws on a repeated ID or on an ID left over from an earlier run.
            _availableCardIDs = new List<TID>(_cardDefinitions.Length);
            for (int i = 0; i < _cardDefinitions.Length; i++)
            {
                var def = _cardDefinitions[i];
                TID id = def.ID;
                _cardDictionary.Add(id, def);
                _availableCardIDs.Add(id);
            }
        }

        public static void SetNewDefinitions(TSelf[] cards)
        {
            _cardDefinitions = cards;
            // Clearing first lets Initialize add the IDs again without duplicate-key errors; the
            // ID list is replaced inside Initialize.
            _cardDictionary.Clear();
            Initialize();
        }
    }
}

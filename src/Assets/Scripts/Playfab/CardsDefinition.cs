/*
 * Turns card data from the server into the game's card definitions and upgrade constants.
 * CardsDefinition.SetDef runs every CardDef through CreateDefinition, attaches an avatar from the
 * local presets and installs the result as the active definition set, dropping cards that have no
 * avatar. CardsStats.SetConstant copies per-rarity and general settings into the static
 * CardUpgradeConstants, which every later reader shares. CardInfo holds one owned item's level and
 * copy count for the inventory.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Ability;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using DorlaVia.Utils;
using Assets.Scripts.Playfab.Data;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// RT holds a RarityTag value as an int, AfA becomes AvailableFromLvl, and the three Inc
    /// strings are copied unchanged into the definition's increment types.
    /// </summary>
    [Serializable]
    public class CardDef
    {
        public string ID;
        public int RT;
        public int AfA;
        public int Att;
        public int Jmp;
        public int Spd;
        public string AttInc;
        public string JmpInc;
        public string SpdInc;


        public CharacterCardDefinition CreateDefinition()
        {
            // An ID string that names no CharacterCardID gives Undefined, so the card still gets a
            // definition under that ID.
            var id = StringToID(ID);
            // A preset found for the ID is filled in place; only when there is none is a fresh
            // ScriptableObject made, which has just its default field values.
            var charCardDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(id);
            if (charCardDef == null)
                charCardDef = ScriptableObject.CreateInstance<CharacterCardDefinition>();
            charCardDef.ID = id;
            charCardDef.AvailableFromLvl = AfA;

            var rarity = (RarityTag)RT;
            charCardDef.Rarity = rarity;

            // Non-legendary cards take the ability for their ClassTag, which comes from the preset
            // when one was found.
            if (charCardDef.Rarity != RarityTag.Legendary)
            {
                charCardDef.DefaultAbility = GetAbilityType(charCardDef.ClassTag);
            }
            else //if card is Legendary, default ability should be Boot
                charCardDef.DefaultAbility = AbilityType.Boot;

            charCardDef.Attack = Att;
            charCardDef.Jump = Jmp;
            charCardDef.Speed = Spd;

            charCardDef.AttackIncType = AttInc;
            charCardDef.JumpIncType = JmpInc;
            charCardDef.SpeedIncType = SpdInc;

            return charCardDef;
        }

        /// <summary>
        /// Copies ID, rarity, level and the three stats back out; the three Inc strings are not set
        /// and stay null, so passing the result to CreateDefinition writes null increment types.
        /// </summary>
        public static CardDef CardDefFromCardDefinition(CharacterCardDefinition def)
        {
            return new CardDef
            {
                ID = def.ID.ToString(),
                RT = (int)def.Rarity,
                AfA = def.AvailableFromLvl,
                Att = def.Attack,
                Jmp = def.Jump,
                Spd = def.Speed,
            };
        }

        /// <summary>
        /// Enum.Parse also accepts numeric strings, so "12" gives (CharacterCardID)12 even if no
        /// member has that value. A null or unknown name throws ArgumentNullException or
        /// ArgumentException, both caught here, giving Undefined.
        /// </summary>
        public static CharacterCardID StringToID(string stringID)
        {
            try
            {
                return (CharacterCardID)Enum.Parse(typeof(CharacterCardID), stringID);
            }
            catch (ArgumentException)
            {
                return CharacterCardID.Undefined;
            }
        }

        public static AbilityType GetAbilityType(PlayerClassTag classTag)
        {
            // Each of the four class tags has one fixed ability; any other tag falls through to
            // None.
            switch (classTag)
            {
                case PlayerClassTag.Attack:
                    return AbilityType.Boot;

                case PlayerClassTag.Tank:
                    return AbilityType.Boxer;

                case PlayerClassTag.Assassin:
                    return AbilityType.Farts;

                case PlayerClassTag.Support:
                    return AbilityType.ScorpionMagnet;
            }

            return AbilityType.None;
        }
    }

    /// <summary>
    /// Per-rarity settings: SetConstant stores ML as the rarity's max level, CCI in
    /// LevelsCoinPrice, XPAdd in LevelsXPGaine and the three Trade costs as trade prices.
    /// </summary>
    [Serializable]
    public class CardRarityStats
    {
        public int RT;
        public int ML;
        public int BQ;
        public int BCP;
        public int[] CCI;
        public int[] XPAdd;
        public int TradeCardCost;
        public int TradeCoinCost;
        public int TradeRetryCost;
    }

    /// <summary>
    /// Settings shared by all rarities; SetConstant copies the shield values, card price list, stat
    /// bounds, level addition, stat increments and trade level, and turns LevelIncrement into a
    /// multiplier.
    /// </summary>
    [Serializable]
    public class CardStatsGeneral
    {
        public int PMS;
        public int OMS;
        public int DVf1S;

        public int CBfL2;
        public int CBfL5;

        public int BL5CI;
        public int AL5CI;

        public int UtLN;
        public int BaseEvolveLevel;

        public float LevelIncrement;
        public StatIncrementsType StatIncrements;

        public int AvailableTradeOnLevel;

        public int[] LCP;
        public int[] CardSlotLevelUnlock;
        public int[] ActiveCardLevelUnlock;

        public float SpdMin;
        public float SpdMax;
        public float JmpMin;
        public float JmpMax;
        public float AttMin;
        public float AttMax;

        public float LvlAdd;
    }

    /// <summary>
    /// Stored whole in CardUpgradeConstants.StatIncrements by reference, so the four arrays are
    /// shared, not copied.
    /// </summary>
    [Serializable]
    public class StatIncrementsType
    {
        public int[] A;
        public int[] B;
        public int[] C;
        public int[] D;
    }

    [Serializable]
    public class CardsStats
    {
        public CardRarityStats Common;
        public CardRarityStats Rare;
        public CardRarityStats Epic;
        public CardRarityStats Legendary;
        public CardStatsGeneral CardStatsGen;

        public void SetConstant()
        {
            // A missing section stops the call before anything is written, so one null section
            // never leaves the constants half updated.
            if (Common == null || Rare == null || Epic == null || Legendary == null || CardStatsGen == null)
            {
                Debug.LogError("Set Cards upgrade constatnts from null");
                return;
            }

            CardUpgradeConstants.PlayerMaxShields = CardStatsGen.PMS;
            CardUpgradeConstants.OpponentMaxShields = CardStatsGen.OMS;
            CardUpgradeConstants.DefenseValForOneShield = CardStatsGen.DVf1S;
            CardUpgradeConstants.LevelsCardPrice = CardStatsGen.LCP;

            CardUpgradeConstants.AttackMin = CardStatsGen.AttMin;
            CardUpgradeConstants.AttackMax = CardStatsGen.AttMax;
            CardUpgradeConstants.JumpMin = CardStatsGen.JmpMin;
            CardUpgradeConstants.JumpMax = CardStatsGen.JmpMax;
            CardUpgradeConstants.SpeedMin = CardStatsGen.SpdMin;
            CardUpgradeConstants.SpeedMax = CardStatsGen.SpdMax;

            CardUpgradeConstants.LevelAddition = CardStatsGen.LvlAdd;

            CardUpgradeConstants.CommonMaxLevel = Common.ML;
            CardUpgradeConstants.RareMaxLevel = Rare.ML;
            CardUpgradeConstants.EpicMaxLevel = Epic.ML;
            CardUpgradeConstants.LegendaryMaxLevel = Legendary.ML;

            // LevelIncrement is a fraction added to one: 0.25 gives a multiplier of 1.25.
            CardUpgradeConstants.LevelMultiplicator = CardStatsGen.LevelIncrement+1.0f;

            // An existing dictionary is cleared and refilled, not replaced, so a second call does
            // not hit duplicate-key errors from Add, and code holding the dictionary sees the new
            // values.
            if (CardUpgradeConstants.LevelsCoinPrice == null)
                CardUpgradeConstants.LevelsCoinPrice = new Dictionary<string, int[]>();
            else
                CardUpgradeConstants.LevelsCoinPrice.Clear();

            // Coin price arrays are keyed by the rarity's name string, while the XP arrays below
            // are keyed by the RarityTag value itself; lookups must use the matching key type.
            CardUpgradeConstants.LevelsCoinPrice.Add(RarityTag.Common.ToString(), Common.CCI);
            CardUpgradeConstants.LevelsCoinPrice.Add(RarityTag.Rare.ToString(), Rare.CCI);
            CardUpgradeConstants.LevelsCoinPrice.Add(RarityTag.Epic.ToString(), Epic.CCI);
            CardUpgradeConstants.LevelsCoinPrice.Add(RarityTag.Legendary.ToString(), Legendary.CCI);

            if (CardUpgradeConstants.LevelsXPGaine == null)
                CardUpgradeConstants.LevelsXPGaine = new Dictionary<RarityTag, int[]>();
            else
                CardUpgradeConstants.LevelsXPGaine.Clear();

            CardUpgradeConstants.LevelsXPGaine.Add(RarityTag.Common, Common.XPAdd);
            CardUpgradeConstants.LevelsXPGaine.Add(RarityTag.Rare, Rare.XPAdd);
            CardUpgradeConstants.LevelsXPGaine.Add(RarityTag.Epic, Epic.XPAdd);
            CardUpgradeConstants.LevelsXPGaine.Add(RarityTag.Legendary, Legendary.XPAdd);

            CardUpgradeConstants.StatIncrements = CardStatsGen.StatIncrements;

            CardUpgradeConstants.CommonTradeCardPrice = Common.TradeCardCost;
            CardUpgradeConstants.CommonTradePrice = Common.TradeCoinCost;
            CardUpgradeConstants.CommonTradeRetryPrice = Common.TradeRetryCost;

            CardUpgradeConstants.RareTradeCardPrice = Rare.TradeCardCost;
            CardUpgradeConstants.RareTradePrice = Rare.TradeCoinCost;
            CardUpgradeConstants.RareTradeRetryPrice = Rare.TradeRetryCost;

            CardUpgradeConstants.EpicTradeCardPrice = Epic.TradeCardCost;
            CardUpgradeConstants.EpicTradePrice = Epic.TradeCoinCost;
            CardUpgradeConstants.EpicTradeRetryPrice = Epic.TradeRetryCost;

            CardUpgradeConstants.AvailableTradeOnLevel = CardStatsGen.AvailableTradeOnLevel;
        }
    }

    [Serializable]
    public class CardsDefinition
    {
        public List<CardDef> Cards;
        Dictionary<CharacterCardID, PlayerAvatarDefinition> avatars;

        /// <summary>
        /// Installs a complete new definition set. Avatars are gathered first because a card is
        /// kept only when one exists for its ID; cards without one are logged and left out. A null
        /// Cards list throws in the loop before anything is installed.
        /// </summary>
        public void SetDef()
        {
            CreateDictAvatars();

            List<CharacterCardDefinition> defs = new List<CharacterCardDefinition>();

            foreach (CardDef def in Cards)
            {
                var charCardDef = def.CreateDefinition();

                if (avatars.ContainsKey(charCardDef.ID))
                {
                    charCardDef.AvatarDefinition = avatars[charCardDef.ID];
                    defs.Add(charCardDef);
                }
                else
                {
                    Debug.LogError("Avatar no define for: " + charCardDef.ID);
                }
            }

            // The card cache is cleared only after the new definitions are in place, so nothing
            // cached under the old set survives the swap.
            ABaseCardDefinition<CharacterCardID, CharacterCardDefinition>.SetNewDefinitions(defs.ToArray());
            CharacterCard.ClearCachedCard(true);
        }

        /// <summary>
        /// Rebuilt on every SetDef call. With no avatar presets the dictionary stays empty and
        /// SetDef drops every card; when two presets share a CardId the first one wins.
        /// </summary>
        void CreateDictAvatars()
        {
            var defs = Singleton<LeveledCardPresets>.Instance.AvatarsDefinition;
            avatars = new Dictionary<CharacterCardID, PlayerAvatarDefinition>();

            if (defs == null)
                return;

            foreach (var defOne in defs.AvatarsForPlayers)
            {
                if (avatars.ContainsKey(defOne.CardId))
                    continue;

                avatars.Add(defOne.CardId, defOne.AvatarDefinition);
            }
        }
    }

    /// <summary>
    /// One owned item as read from the inventory, with level from the item's lvl data and Count as
    /// its uses minus one. AltName starts as an empty string, not null.
    /// </summary>
    public class CardInfo<TID>
    {
        public TID ID;
        public int level;
        public int Count;
        public int AbilitySelected;

        public string AltName = string.Empty;
    }
}

/*
 * Holds tunable static settings and the formulas for card progression: level caps per rarity, card
 * and coin costs of upgrades, XP from upgrades, trade prices and stat growth. Stat queries turn a
 * card's definition and level into normalized speed, jump and attack, which FootballLevelStats
 * maps onto each stat's min-to-max range. Upgrade checks read a card's cached data and compare its
 * level with the rarity cap and its card count with the price of the next level. Trade checks also
 * require the player's level from PlayfabManager.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Playfab;
using UnityEngine;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// Class containing constants used for configuring card upgrading.
    /// </summary>
    public class CardUpgradeConstants
    {
        /// <summary>
        /// Shield value for players.
        /// </summary>
        public static int PlayerMaxShields = 5;

        /// <summary>
        /// Shield value for opponents.
        /// </summary>
        public static int OpponentMaxShields = 10;

        /// <summary>
        /// Defense value needed to add another shield to opponent.
        /// </summary>
        public static int DefenseValForOneShield = 50;

        /// <summary>
        /// Minimal value to normalize stat value.
        /// </summary>
        public static float MinNormalizedStatValue = 1f;

        /// <summary>
        /// Speed value for the minimum level of the speed stat.
        /// </summary>
        public static float SpeedMin;

        /// <summary>
        /// Speed value for the maximum level of the speed stat.
        /// </summary>
        public static float SpeedMax;

        /// <summary>
        /// The difference in between speed stat maximum and minimum level values.
        /// </summary>
        public static float SpeedDiff
        {
            // Computed on every read, so it follows later changes to SpeedMin or SpeedMax; the min
            // and max fields start at 0, giving a range of 0 until they are assigned.
            get { return SpeedMax - SpeedMin; }
        }

        /// <summary>
        /// Jump value for the minimum level of the jump stat.
        /// </summary>
        public static float JumpMin;

        /// <summary>
        /// Jump value for the maximum level of the jump stat.
        /// </summary>
        public static float JumpMax;

        /// <summary>
        /// The difference in between jump stat maximum and minimum level values.
        /// </summary>
        public static float JumpDiff
        {
            get { return JumpMax - JumpMin; }
        }

        /// <summary>
        /// Attack value for the minimum level of the attack stat.
        /// </summary>
        public static float AttackMin;

        /// <summary>
        /// Attack value for the maximum level of the attack stat.
        /// </summary>
        public static float AttackMax;

        /// <summary>
        /// The difference in between attack stat maximum and minimum level values.
        /// </summary>
        public static float AttackDiff
        {
            get { return AttackMax - AttackMin; }
        }
        
        /// <summary>
        /// Addition factor of certain card to certain upgrade level.
        /// </summary>
        public static float LevelAddition;
        
        /// <summary>
        /// Multiplicator of stats per level, 1.1 would mean an addition of 10% per level.
        /// </summary>
        public static float LevelMultiplicator = 1.1f;

        /// <summary>
        /// List of stat increments per level;
        /// </summary>
        public static StatIncrementsType StatIncrements;

        /// <summary>
        /// List of cards needed for certain upgrade level.
        /// </summary>
        public static int[] LevelsCardPrice = new int[]
            {2, 5, 10, 20, 50, 100, 200, 400, 800, 1000, 2000, 5000};

        /// <summary>
        /// Base max upgrade level for the common rarity.
        /// </summary>
        public static int CommonMaxLevel = 40;

        /// <summary>
        /// Base max upgrade level for the rare rarity.
        /// </summary>
        public static int RareMaxLevel = 30;

        /// <summary>
        /// Base max upgrade level for the epic rarity.
        /// </summary>
        public static int EpicMaxLevel = 12;

        /// <summary>
        /// Base max upgrade level for the legendary rarity.
        /// </summary>
        public static int LegendaryMaxLevel = 6;

        /// <summary>
        /// Base max upgrade level for the hero rarity.
        /// </summary>
        public static int HeroMaxLevel = 6;

        /// <summary>
        /// Base value switching to g's coin after certain level;
        /// </summary>
        public static int MinBaseCoinLevel = 1;

        /// <summary>
        /// List of different coin costs per level for all cards.
        /// </summary>
        public static Dictionary<string, int[]> LevelsCoinPrice;

        /// <summary>
        ///List of XP gain for upgrading.
        /// </summary>
        public static Dictionary<RarityTag, int[]> LevelsXPGaine;

        /// <summary>
        /// The trade prices start at 0 and are what GetTradePrice, GetTradeCardPrice and
        /// GetRetryPrice return for their rarities.
        /// </summary>
        public static int CommonTradePrice = 0;
        
        public static int RareTradePrice = 0;
        
        public static int EpicTradePrice = 0;

        public static int CommonTradeCardPrice = 0;
        
        public static int RareTradeCardPrice = 0;
        
        public static int EpicTradeCardPrice = 0;
        
        public static int CommonTradeRetryPrice = 0;
        
        public static int RareTradeRetryPrice = 0;
        
        public static int EpicTradeRetryPrice = 0;

        /// <summary>
        /// The player level from which IsTradingUnlocked returns true.
        /// </summary>
        public static int AvailableTradeOnLevel = 5;

        public static int GetXPFromUpgrade(RarityTag rarity, int level)
        {
            // The array is indexed by level minus one, so level 1 reads the first entry. Level 0
            // or a level past the end of the array throws, and so does a rarity missing from the
            // dictionary (KeyNotFoundException).
            return LevelsXPGaine[rarity][level - 1];
        }


        /// <summary>
        /// Stats in game units, as opposed to normalized values where 0 maps to the stat's minimum
        /// and 100 to its maximum.
        /// </summary>
        public class FootballLevelStats
        {
            public float Speed;
            public float Jump;
            public float Attack;

            public FootballLevelStats(float speed, float jump, float attack)
            {
                Speed = speed;
                Jump = jump;
                Attack = attack;
            }

            public FootballLevelStats(FootballLevelStatsNormalized statsNormalized)
            {
                // Each stat maps linearly; example: normalized 50 with min 2 and max 6 gives 2 +
                // 50 * 4 / 100 = 4. Values above 100 go past the maximum.
                Attack = ComputeActualValues(statsNormalized.Attack, AttackMin, AttackDiff);
                Speed = ComputeActualValues(statsNormalized.Speed, SpeedMin, SpeedDiff);
                Jump = ComputeActualValues(statsNormalized.Jump, JumpMin, JumpDiff);
            }

            public static FootballLevelStats FromNormalized(FootballLevelStatsNormalized statsNormalized)
            {
                return new FootballLevelStats(statsNormalized);
            }
        }

        public class FootballLevelStatsNormalized
        {
            public int Speed;
            public int Jump;
            public int Attack;
            public int TotalPower;

            public FootballLevelStatsNormalized(int speed, int jump, int attack)
            {
                Speed = speed;
                Jump = jump;
                Attack = attack;
                // Integer division truncates: 10, 11 and 13 give 34 / 3 = 11.
                TotalPower = (Speed + Jump + Attack) / 3;
            }

            public FootballLevelStats ToActualValues()
            {
                return new FootballLevelStats(this);
            }

            public static FootballLevelStatsNormalized operator +(FootballLevelStatsNormalized a,
                FootballLevelStatsNormalized b)
            {
                // Builds through the constructor, so TotalPower is recomputed from the summed
                // stats rather than added up itself.
                return new FootballLevelStatsNormalized(a.Speed + b.Speed, a.Jump + b.Jump, a.Attack + b.Attack);
            }

            public static FootballLevelStatsNormalized operator -(FootballLevelStatsNormalized a,
                FootballLevelStatsNormalized b)
            {
                // Works the same way as addition and can give negative stats, such as the
                // difference between two levels' stats.
                return new FootballLevelStatsNormalized(a.Speed - b.Speed, a.Jump - b.Jump, a.Attack - b.Attack);
            }
        }

        /// <summary>
        /// Uses the card's current level from its data.
        /// </summary>
        public static FootballLevelStats GetFootballLevelStats(CharacterCardID cardID)
        {
            var normalized = GetFootballLevelStatsNormalized(cardID);
            var actualValues = normalized.ToActualValues();
            return actualValues;
        }

        public static FootballLevelStats GetFootballLevelStats(CharacterCardID cardID, int level)
        {
            var normalized = GetFootballLevelStatsNormalized(cardID, level);
            var actualValues = normalized.ToActualValues();
            return actualValues;
        }

        public static FootballLevelStatsNormalized GetFootballLevelStatsNormalized(
            CharacterCardID cardID, int level = -1)
        {
            var characterCard = CharacterCard.GetCachedCard(cardID);
            // -1 stands for the card's current level; any other value, including 0, is used as
            // given.
            if (level == -1)
            {
                level = characterCard.Data.Level;
            }

            // The definition goes to the IHasLeveledStats overload, so character, hat and
            // accessory definitions all supply per-level stats.
            return GetFootballLevelStatsNormalized(characterCard.Definition, level);
        }

        public static FootballLevelStatsNormalized GetFootballLevelStatsNormalized(HatID hatID, int level = -1)
        {
            var hatCard = HatCard.GetCachedCard(hatID);
            if (level == -1)
            {
                level = hatCard.Data.Level;
            }

            return GetFootballLevelStatsNormalized(hatCard.Definition, level);
        }

        public static FootballLevelStatsNormalized GetFootballLevelStatsNormalized(AccessoryID accessoryID,
            int level = -1)
        {
            var accesoryCard = AccessoryCard.GetCachedCard(accessoryID);
            if (level == -1)
            {
                level = accesoryCard.Data.Level;
            }

            return GetFootballLevelStatsNormalized(accesoryCard.Definition, level);
        }

        public static FootballLevelStatsNormalized GetFootballLevelStatsNormalized(IHasLeveledStats cardDef, int level)
        {
            // A null definition gives all-zero stats, which ToActualValues turns into each stat's
            // minimum.
            if (cardDef == null)
            {
                return new FootballLevelStatsNormalized(0, 0, 0);
            }

            var attack = cardDef.GetAttackAtLevel(level);
            var jump = cardDef.GetJumpAtLevel(level);
            var speed = cardDef.GetSpeedAtLevel(level);
            // Arguments follow the constructor order speed, jump, attack, not the order the stats
            // were read.
            return new FootballLevelStatsNormalized(speed, jump, attack);
        }

        private static float ComputeActualValues(float normalizedValue, float propMin, float propRange)
        {
            // Float arithmetic, so the product is divided by 100 without truncation.
            return propMin + normalizedValue * propRange / 100;
        }

        /// <summary>
        /// Get level multiplier for certain level.
        /// </summary>
        /// <param name="level">Level of player.</param>
        public static float GetStatMultiplierByLevel(int level)
        {
            // Level 1 and below give 1; level 3 gives 1.1 squared = 1.21.
            return Mathf.Pow(LevelMultiplicator, Mathf.Max(level - 1, 0));
        }
        
        /// <summary>
        /// Get the coin price of certain card at specified level.
        /// </summary>
        /// <param name="card">Card for which to get the coin price.</param>
        /// <param name="level">Requested level of the card.</param>
        /// <returns>Coin price to upgrade this card to specified level.</returns>
        public static int GetUpgradeCoinPrice(ICard card, int level)
        {
            // Levels below MinBaseCoinLevel are raised to it, so with the default of 1 the index
            // below is never negative.
            if (level < MinBaseCoinLevel)
            {
                level = MinBaseCoinLevel;
            }

            // The price table is keyed by the rarity's enum name; a missing rarity throws
            // KeyNotFoundException, and a level past the end of the table throws
            // IndexOutOfRangeException.
            var costs = LevelsCoinPrice[(card.IDefinition.Rarity.ToString())];
            return costs[level - 1];
        }

        /// <summary>
        /// Checks if certain card is upgradable.
        /// </summary>
        /// <param name="cardID">Id of card to check.</param>
        /// <returns></returns>
        public static bool IsUpgradable(CharacterCardID cardID)
        {
            var characterCard = CharacterCard.GetCachedCard(cardID);
            if (characterCard == null)
            {
                return false;
            }

            var isUpgradable = IsUpgradable(characterCard);
            return isUpgradable;
        }

        /// <summary>
        /// Checks if certain card is ready for upgrading.
        /// </summary>
        /// <param name="cardID">Id of card to check.</param>
        public static bool IsReadyToUpgrade(CharacterCardID cardID)
        {
            var characterCard = CharacterCard.GetCachedCard(cardID);
            return IsReadyToUpgrade(characterCard);
        }

        /// <summary>
        /// Checks if certain card is ready for upgrading.
        /// </summary>
        /// <param name="card">Card to check.</param>
        public static bool IsReadyToUpgrade(ICard card)
        {
            // Requires ownership, a level below the rarity cap, and enough cards for the next
            // level.
            if (card != null && card.IData.Owned && IsUpgradable(card))
            {
                int ownedInShop = card.IData.NumOfCardsOwned;
                // Priced by the target level: a card at level 2 needs
                // GetNeededCardsForLevelUpgrade(3) = 10 cards.
                int neededCards = GetNeededCardsForLevelUpgrade(card.IData.Level + 1);
                if (ownedInShop >= neededCards)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether certain game object is upgradable.
        /// </summary>
        public static bool IsUpgradable(ICard card)
        {
            // Returns false for missing data, an unowned card or a missing definition, before the
            // rarity is read; the card itself must not be null.
            if (card.IData == null || !card.IData.Owned || card.IDefinition == null)
            {
                return false;
            }

            // Example: under the default cap of 6, a Legendary card at level 5 is upgradable and
            // one at level 6 is not.
            int maxLvl = GetMaxLevel(card.IDefinition.Rarity);
            return card.IData.Level < maxLvl;
        }

        /// <summary>
        /// Gets the max level based on the card definition.
        /// </summary>
        /// <param name="cardDef">Card definition.</param>
        public static int GetMaxLevel(ICardDef cardDef)
        {
            if (cardDef == null)
            {
                // A null definition gives a cap of 0.
                return 0;
            }

            return GetMaxLevel(cardDef.Rarity);
        }

        /// <summary>
        /// Gets the max level based on the card rarity.
        /// </summary>
        /// <param name="rarity">Rarity of card.</param>
        public static int GetMaxLevel(RarityTag rarity)
        {
            switch (rarity)
            {
                case RarityTag.Common:
                    return CommonMaxLevel;

                case RarityTag.Rare:
                    return RareMaxLevel;

                case RarityTag.Epic:
                    return EpicMaxLevel;

                case RarityTag.Legendary:
                    return LegendaryMaxLevel;

                case RarityTag.Hero:
                    return HeroMaxLevel;

                // Any rarity outside these five throws, and the exception passes through callers
                // such as IsUpgradable and GetStatAtLevel.
                default:
                    throw new System.ArgumentOutOfRangeException("playerRarity");
            }
        }


        /// <summary>
        /// Number of cards needed for a certain level upgrade.
        /// </summary>
        /// <param name="level">Level to be upgraded to.</param>
        /// <returns>Number of cards needed for upgrade.</returns>
        public static int GetNeededCardsForLevelUpgrade(int level)
        {
            if (level < 1)
            {
                // Levels below 1 are treated as 2, which gives a price of 5.
                level = 2;
            }

            // The index is level minus one, capped at the last entry: level 1 costs 2, level 4
            // costs 20, and level 12 and above cost 5000.
            level = Mathf.Min(LevelsCardPrice.Length - 1, level - 1);
            return LevelsCardPrice[level];
        }

        /// <summary>
        /// Rarities without a case, such as Legendary and Hero, cost 0 here instead of throwing.
        /// </summary>
        public static int GetTradePrice(RarityTag rarity)
        {
            switch (rarity)
            {
                case RarityTag.Common:
                    return CommonTradePrice;
                case RarityTag.Rare:
                    return RareTradePrice;
                case RarityTag.Epic:
                    return EpicTradePrice;
                default:
                    return 0;
            }
        }

        public static int GetTradeCardPrice(RarityTag playerRarity)
        {
            switch (playerRarity)
            {
                case RarityTag.Common:
                    return CommonTradeCardPrice;

                case RarityTag.Rare:
                    return RareTradeCardPrice;

                case RarityTag.Epic:
                    return EpicTradeCardPrice;

                // -1 makes both trade checks return false for Legendary cards.
                case RarityTag.Legendary:
                    return -1;

                // Hero and any other rarity throw, so both trade checks throw for them as well.
                default:
                    throw new System.ArgumentOutOfRangeException("playerRarity");
            }
        }

        public static int GetRetryPrice(RarityTag rarity)
        {
            switch (rarity)
            {
                case RarityTag.Common:
                    return CommonTradeRetryPrice;
                case RarityTag.Rare:
                    return RareTradeRetryPrice;
                case RarityTag.Epic:
                    return EpicTradeRetryPrice;
                default:
                    return 0;
            }
        }

        public static bool IsTradingUnlocked()
        {
            // Reads the player's level from PlayfabManager.Instance.Player, which must exist when
            // this is called.
            return PlayfabManager.Instance.Player.Level >= AvailableTradeOnLevel;
        }

        public static bool IsReadyToTrade(ICard card)
        {
            if (!IsTradingUnlocked())
            {
                return false;
            }
            // A locked card cannot be traded, however many copies are owned.
            if (!card.Unlocked)
            {
                return false;
            }

            var tradeCardPrice = GetTradeCardPrice(card.IDefinition.Rarity);
            // Example: a Rare price of 20 needs at least 20 owned cards; a Legendary price of -1
            // fails on the second test.
            if (card.IData.NumOfCardsOwned < tradeCardPrice || tradeCardPrice < 0)
            {
                return false;
            }

            return true;
        }

        public static bool IsReadyToTrade10(ICard card)
        {
            if (!IsTradingUnlocked())
            {
                return false;
            }

            if (!card.Unlocked)
            {
                return false;
            }

            var tradeCardPrice = GetTradeCardPrice(card.IDefinition.Rarity);

            // Needs enough cards for ten trades: a price of 20 needs 200.
            if (card.IData.NumOfCardsOwned < tradeCardPrice * 10 || tradeCardPrice < 0)
            {
                return false;
            }

            return true;
        }

        public static int GetShieldsForDefense(int defenseVal)
        {
            // Rounds up: with the default of 50, a defense of 120 gives 2 with a rest of 20, so 3
            // shields; exactly 100 gives 2, and 0 gives 0.
            var shields = defenseVal / DefenseValForOneShield;
            var rest = defenseVal % DefenseValForOneShield;
            return rest > 0 ? shields + 1 : shields;
        }

        public static int GetStatAtLevel(int statBase, int level, RarityTag rarity, string incType)
        {
            var stats = new int[1];
            // Picks the increment table by type name; any type other than A, B or C uses D.
            switch (incType)
            {
                case "A": stats = StatIncrements.A; break;
                case "B": stats = StatIncrements.B; break;
                case "C": stats = StatIncrements.C; break;
                case "D": stats = StatIncrements.D; break;
                default: stats = StatIncrements.D; break;
            }

            // Rarities with lower caps start further into the table; example: with a 40-entry
            // table, Common (cap 40) starts at index 0 and Epic (cap 12) at index 28.
            var rarityShift = Mathf.Max(0, stats.Length - GetMaxLevel(rarity));
            
            int statAt = statBase;

            // Level L adds L minus 1 increments, so level 1 or lower returns statBase unchanged.
            int maxIndex = rarityShift + level - 2;

            // Example: an Epic card at level 3 with a 40-entry table adds stats[28] and stats[29].
            for (int i = rarityShift; i <= maxIndex; i++)
            {
                if (i < stats.Length)
                {
                    statAt += stats[i];
                }
                else
                {
                    // Each level past the end of the table adds a flat 3.
                    statAt += 3;
                }
            }

            return statAt;
        }
    }
}

/*
 * Describes a player's outfit (character card, hat, shirt and accessory) in two forms:
 * CharacterSettings holds only the IDs, and CharacterSettingsWithLvls adds a level for each item.
 * Both forms are parsed from JSON through PlayFab's JsonWrapper, and the levelled parser reuses
 * the plain one for the IDs before reading the level keys. WithLvls fills in levels from the
 * locally cached cards. Both types sum normalized stats from CardUpgradeConstants: the plain form
 * passes -1 as the level, the levelled form passes its stored levels, and the shirt contributes no
 * stats in either form.
 */
using PlayFab.Json;
using System;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using FootballLevelStatsNormalized = Assets.Scripts.Objects.LeveledCards.CardUpgradeConstants.FootballLevelStatsNormalized;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;

namespace Assets.Scripts.Data.Character
{
    /// <summary>
    /// Data holder for User custom character settings
    /// </summary>
    [Serializable]
    public class CharacterSettings
    {
        public CharacterCardID CardID;
        public HatID HatID;
        public ShirtID ShirtID;
        public AccessoryID AccessoryID;

        /// <summary>
        /// A missing key leaves its field at the enum default, except CardID, which falls back to
        /// CardIDUtils.Default. An invalid CardID or ShirtID throws out of this method, while an
        /// invalid HatID or AccessoryID is replaced by a fixed fallback.
        /// </summary>
        public static CharacterSettings FromJson(string json)
        {
            CharacterSettings newSettings = new CharacterSettings();
            JsonObject jsonObject = JsonWrapper.DeserializeObject<JsonObject>(json);
            // Convert.ToString turns a JSON string or number into text for Enum.Parse. Enum.Parse
            // also accepts numeric text, so "2" yields the value 2 even if no enum member has that
            // value.
            if (jsonObject.ContainsKey("CardID"))
                newSettings.CardID = (CharacterCardID)Enum.Parse(typeof(CharacterCardID), Convert.ToString(jsonObject["CardID"]));
            else
                newSettings.CardID = CardIDUtils.ToEnum(CardIDUtils.Default);
            if (jsonObject.ContainsKey("HatID"))
            {
                try
                {
                    newSettings.HatID = (HatID)Enum.Parse(typeof(HatID), Convert.ToString(jsonObject["HatID"]));
                }
                catch (Exception)
                {
                    // Any parse failure, such as empty or unknown text, falls back to this hat
                    // instead of aborting the whole load.
                    newSettings.HatID = Assets.Scripts.Data.Character.HatID.HatBaseballCap1;
                }
            }
            // Unlike hat and accessory, a ShirtID that fails to parse is not caught here.
            if (jsonObject.ContainsKey("ShirtID"))
                newSettings.ShirtID = (ShirtID)Enum.Parse(typeof(ShirtID), Convert.ToString(jsonObject["ShirtID"]));
            if (jsonObject.ContainsKey("AccessoryID"))
            {
                try
                {
                    newSettings.AccessoryID = (AccessoryID)Enum.Parse(typeof(AccessoryID), Convert.ToString(jsonObject["AccessoryID"]));
                }
                catch (Exception)
                {
                    newSettings.AccessoryID = Assets.Scripts.Data.Character.AccessoryID.GlassesSun1;
                }
            }
            return newSettings;
        }

        /// <summary>
        /// Levels come from this client's cached cards, so the result reflects the local player's
        /// progress. ShirtLvl is never set, and the level of any slot whose ID is None stays 0.
        /// </summary>
        public CharacterSettingsWithLvls WithLvls()
        {
            CharacterSettingsWithLvls newSettings = new CharacterSettingsWithLvls()
            {
                CardID = CardID,
                HatID = HatID,
                ShirtID = ShirtID,
                AccessoryID = AccessoryID
            };
            // Add card levels
            if (CardID != CharacterCardID.Undefined)
            {
                CharacterCard characterCard = CharacterCard.GetCachedCard(CardID);
                newSettings.CardLvl = characterCard.Data.Level;
            }
            if (HatID != HatID.None)
            {
                HatCard hatCard = HatCard.GetCachedCard(HatID);
                newSettings.HatLvl = hatCard.Data.Level;
            }
            if (AccessoryID != AccessoryID.None)
            {
                AccessoryCard accCard = AccessoryCard.GetCachedCard(AccessoryID);
                newSettings.AccessoryLvl = accCard.Data.Level;
            }
            return newSettings;
        }

        /// <summary>
        /// The three parts are added with FootballLevelStatsNormalized's + operator. An empty slot
        /// adds the zero triple, so the total is still defined when slots are empty, and the shirt
        /// is not counted.
        /// </summary>
        public FootballLevelStatsNormalized GetTotalStatsNormalized()
        {
            var cardStats = GetCharacterStatsNormalized();
            var hatStats = GetHatStatsNormalized();
            var accessoryStats = GetAccessoryStatsNormalized();
            return cardStats + hatStats + accessoryStats;
        }

        /// <summary>
        /// Passes -1 as the level because this type stores no levels, whereas
        /// CharacterSettingsWithLvls passes real levels to the same lookup.
        /// </summary>
        public FootballLevelStatsNormalized GetAccessoryStatsNormalized()
        {
            if (AccessoryID == AccessoryID.None)
                return new FootballLevelStatsNormalized(0, 0, 0);
            return CardUpgradeConstants.GetFootballLevelStatsNormalized(AccessoryID, -1);
        }

        public FootballLevelStatsNormalized GetHatStatsNormalized()
        {
            if (HatID == HatID.None)
                return new FootballLevelStatsNormalized(0, 0, 0);
            return CardUpgradeConstants.GetFootballLevelStatsNormalized(HatID, -1);
        }

        public FootballLevelStatsNormalized GetCharacterStatsNormalized()
        {
            if (CardID == CharacterCardID.Undefined)
                return new FootballLevelStatsNormalized(0, 0, 0);
            return CardUpgradeConstants.GetFootballLevelStatsNormalized(CardID, -1);
        }
    }

    /// <summary>
    /// Custom data class to support game levels too. Used mainly by multiplayer.
    /// </summary>
    [Serializable]
    public class CharacterSettingsWithLvls
    {
        /// <summary>
        /// Each level sits beside its ID and stays 0 when the ID is None or the JSON lacks the
        /// level key.
        /// </summary>
        public CharacterCardID CardID;
        public int CardLvl;
        public HatID HatID;
        public int HatLvl;
        public ShirtID ShirtID;
        public int ShirtLvl;
        public AccessoryID AccessoryID;
        public int AccessoryLvl;

        public static CharacterSettingsWithLvls FromJson(string json)
        {
            // The IDs go through the plain parser, so its fallbacks and exceptions apply here too.
            // The JSON is then deserialized a second time to read the level keys.
            CharacterSettings settings = CharacterSettings.FromJson(json); // first try to get the old one
            JsonObject jsonObject = JsonWrapper.DeserializeObject<JsonObject>(json);

            CharacterSettingsWithLvls newSettings = new CharacterSettingsWithLvls()
            {
                CardID = settings.CardID,
                HatID = settings.HatID,
                ShirtID = settings.ShirtID,
                AccessoryID = settings.AccessoryID
                
            };
            // Add card levels
            if (settings.CardID != CharacterCardID.Undefined && jsonObject.ContainsKey("CardLvl"))
                newSettings.CardLvl = Convert.ToInt32(jsonObject["CardLvl"]);
            // A level is read only when its item ID is set, so a level key for a None item is
            // ignored. Convert.ToInt32 throws on non-numeric text.
            if (settings.HatID != HatID.None && jsonObject.ContainsKey("HatLvl"))
                newSettings.HatLvl = Convert.ToInt32(jsonObject["HatLvl"]);
            if (settings.ShirtID != ShirtID.None && jsonObject.ContainsKey("ShirtLvl"))
                newSettings.ShirtLvl = Convert.ToInt32(jsonObject["ShirtLvl"]);
            if (settings.AccessoryID != AccessoryID.None && jsonObject.ContainsKey("AccessoryLvl"))
                newSettings.AccessoryLvl = Convert.ToInt32(jsonObject["AccessoryLvl"]);

            return newSettings;
        }

        /// <summary>
        /// Works the same way as the plain total but uses the stored levels. Two settings with the
        /// same IDs and different levels can therefore give different totals.
        /// </summary>
        public FootballLevelStatsNormalized GetTotalStatsNormalized()
        {
            var cardStats = GetCharacterStatsNormalized();
            var hatStats = GetHatStatsNormalized();
            var accessoryStats = GetAccessoryStatsNormalized();
            return cardStats + hatStats + accessoryStats;
        }

        public FootballLevelStatsNormalized GetAccessoryStatsNormalized()
        {
            if (AccessoryID == AccessoryID.None)
                return new FootballLevelStatsNormalized(0, 0, 0);
            return CardUpgradeConstants.GetFootballLevelStatsNormalized(AccessoryID, AccessoryLvl);
        }

        public FootballLevelStatsNormalized GetHatStatsNormalized()
        {
            if (HatID == HatID.None)
                return new FootballLevelStatsNormalized(0, 0, 0);
            return CardUpgradeConstants.GetFootballLevelStatsNormalized(HatID, HatLvl);
        }

        public FootballLevelStatsNormalized GetCharacterStatsNormalized()
        {
            if (CardID == CharacterCardID.Undefined)
                return new FootballLevelStatsNormalized(0, 0, 0);
            return CardUpgradeConstants.GetFootballLevelStatsNormalized(CardID, CardLvl);
        }

        /// <summary>
        /// Sums the TotalPower of the character, hat and accessory at their stored levels. An empty
        /// slot contributes the TotalPower of the zero stats, and the shirt adds nothing.
        /// </summary>
        public int GetPower()
        {
            var card = GetCharacterStatsNormalized().TotalPower;
            var hat = GetHatStatsNormalized().TotalPower;
            var accessory = GetAccessoryStatsNormalized().TotalPower;
            return card + hat + accessory;
        }

        /// <summary>
        /// Drops all four levels. Calling WithLvls on the result re-reads levels from the local
        /// cards, which may differ from the levels stored here.
        /// </summary>
        public CharacterSettings WithoutLevels()
        {
            return new CharacterSettings
            {
                CardID = CardID,
                HatID = HatID,
                ShirtID = ShirtID,
                AccessoryID = AccessoryID
            };
        }

        /// <summary>
        /// Fetches all three cards from the local cache by ID without checking for None, so callers
        /// receive whatever GetCachedCard returns for a None ID.
        /// </summary>
        public void GetCards(out CharacterCard character, out HatCard hat, out AccessoryCard accessory)
        {
            character = CharacterCard.GetCachedCard(CardID);
            hat = HatCard.GetCachedCard(HatID);
            accessory = AccessoryCard.GetCachedCard(AccessoryID);
        }
    }
}

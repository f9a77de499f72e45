/*
 * Static helpers over the character card cache. They test whether a card is unlocked, reset or set
 * a card's owned count, select an owned card (or hat or accessory) as the campaign character's and
 * save that choice, and
 * draw random card IDs by rarity or from all definitions. Lookups go through
 * CharacterCard.GetCachedCard or CharacterCardData.GetCachedCardData, and candidate pools come
 * from CharacterCardDefinition.Definitions. Every method therefore reads and changes the same
 * shared cached data objects in place.
 */
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
namespace Assets.Scripts.Objects.LeveledCards
{
    public class CardUtils
    {
        /// <summary>
        /// A card missing from the cache counts as locked, so an unknown ID gives false here.
        /// </summary>
        public static bool IsCardUnlocked(CharacterCardID cardID)
        {
            CharacterCard characterCard = CharacterCard.GetCachedCard(cardID);
            return characterCard != null && characterCard.Unlocked;
        }

        public static bool IsCardLocked(CharacterCardID cardID)
        {
            return !IsCardUnlocked(cardID);
        }

        /// <summary>
        /// Resets level, ownership and owned count on the cached data object in place. Nothing is
        /// saved here. Returns false when the ID has no cached data.
        /// </summary>
        public static bool RemoveCards(CharacterCardID cardID)
        {
            CharacterCardData characterCardData = CharacterCardData.GetCachedCardData(cardID);
            if (characterCardData != null)
            {
                characterCardData.Level = 0;
                characterCardData.Owned = false;
                characterCardData.NumOfCardsOwned = 0;
                return true;
            }
            return false;
        }

        public static void SaveData()
        {
            GlobalData.HintsDS.Save();
        }

        /// <summary>
        /// Overwrites the owned count rather than adding to it, so numOfCards 5 on a card holding 3
        /// leaves 5. Locked cards are refused. The first time a card is set, it becomes owned and
        /// is flagged as new. A negative level is raised to 0.
        /// </summary>
        public static bool SetCards(CharacterCardID cardID, int numOfCards)
        {
            CharacterCard cachedCard = CharacterCard.GetCachedCard(cardID);
            CharacterCardData Data = cachedCard.Data;
            if (Data != null)
            {
                if(!cachedCard.Unlocked)
                {
                    return false;
                }
                if (!Data.Owned)
                {
                    Data.Owned = true;
                    Data.NewCard = true;
                }
                if (Data.Level < 0) Data.Level = 0;

                Data.NumOfCardsOwned = numOfCards;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only owned cards can be selected. On success the choice is saved through
        /// CampaignGlobalDS, then SavePositions is called on the inventory server.
        /// </summary>
        public static bool SelectCard(CharacterCardID cardID)
        {
            CharacterCardData characterCardData = CharacterCardData.GetCachedCardData(cardID);
            if (characterCardData.Owned)
            {
                GlobalData.CampaignGlobalData.SelectedCharacter.CardID = cardID;
                GlobalData.CampaignGlobalDS.Save();
                Assets.Scripts.Playfab.InventoryServer.Instance.SavePositions();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The hat form of SelectCard: an owned hat becomes the one worn, saved as the character is.
        /// </summary>
        public static bool SelectCard(Data.Character.HatID hatID)
        {
            if (HatCardData.GetCachedCardData(hatID).Owned)
            {
                GlobalData.CampaignGlobalData.SelectedCharacter.HatID = hatID;
                GlobalData.CampaignGlobalDS.Save();
                Assets.Scripts.Playfab.InventoryServer.Instance.SavePositions();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The accessory form of SelectCard: an owned accessory becomes the one worn, saved as the
        /// character is.
        /// </summary>
        public static bool SelectCard(Data.Character.AccessoryID accessoryID)
        {
            if (AccessoryCardData.GetCachedCardData(accessoryID).Owned)
            {
                GlobalData.CampaignGlobalData.SelectedCharacter.AccessoryID = accessoryID;
                GlobalData.CampaignGlobalDS.Save();
                Assets.Scripts.Playfab.InventoryServer.Instance.SavePositions();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlocked cards of the requested rarity are preferred and picked uniformly;
        /// UnityEngine.Random.Range with ints excludes its upper bound, so three matches give an
        /// index of 0 to 2. The second pool holds every Epic definition, locked or not. It is
        /// filled only when includeLockedCards is set and rarity is Epic, and it is used only when
        /// no unlocked card of that rarity exists. Any other miss yields Undefined.
        /// </summary>
        public static CharacterCardID GetCardWithRarity(RarityTag rarity, bool includeLockedCards = false)
        {
            List<CharacterCardID> epicCards = new List<CharacterCardID>();
            List<CharacterCardID> unlockedCards = new List<CharacterCardID>();
            CharacterCardDefinition[] definitions = CharacterCardDefinition.Definitions;
            if (definitions != null)
            {
                for (int i = 0; i < definitions.Length; i++)
                {
                    CharacterCardDefinition characterCardDefinition = definitions[i];
                    CharacterCard characterCard = CharacterCard.GetCachedCard(characterCardDefinition.ID);
                    if (characterCard != null && characterCard.Unlocked && characterCardDefinition.Rarity == rarity)
                    {
                        unlockedCards.Add(characterCardDefinition.ID);
                    }
                    if (includeLockedCards && rarity == RarityTag.Epic && characterCardDefinition.Rarity == rarity)
                    {
                        epicCards.Add(characterCardDefinition.ID);
                    }
                }
            }
            else
            {
                return CharacterCardID.Undefined;
            }
            if (unlockedCards.Count > 0)
            {
                return unlockedCards[UnityEngine.Random.Range(0, unlockedCards.Count)];
            }
            if (rarity == RarityTag.Epic && includeLockedCards)
            {
                return epicCards[UnityEngine.Random.Range(0, epicCards.Count)];
            }
            return CharacterCardID.Undefined;
        }

        /// <summary>
        /// Filters by ownership rather than unlock state, so cards that are reachable by level but
        /// not owned are left out. A null definitions array yields an empty array.
        /// </summary>
        public static CharacterCardID[] GetCardOwnedWithRarity(RarityTag rarity)
        {
            List<CharacterCardID> list = new List<CharacterCardID>();
            CharacterCardDefinition[] definitions = CharacterCardDefinition.Definitions;
            if (definitions != null)
            {
                for (int i = 0; i < definitions.Length; i++)
                {
                    CharacterCardDefinition characterCardDefinition = definitions[i];
                    CharacterCard characterCard = CharacterCard.GetCachedCard(characterCardDefinition.ID);
                    if (characterCard != null && characterCard.Data.Owned && characterCardDefinition.Rarity == rarity)
                    {
                        list.Add(characterCardDefinition.ID);
                    }
                }
            }
            else
            {
                return list.ToArray();
            }
            return list.ToArray();
        }

        public static CharacterCardID GetRandomCard()
        {
            CharacterCardDefinition[] definitions = CharacterCardDefinition.Definitions;
            if (definitions != null)
            {
                return definitions[UnityEngine.Random.Range(0, definitions.Length)].ID;
            }
            return CharacterCardID.Undefined;
        }

        /// <summary>
        /// Fills every slot of the caller's array with IDs drawn from the definitions. Each draw is
        /// compared with the earlier slots, and i advances only when the draw is new, so the result
        /// holds no duplicate IDs.
        /// </summary>
        public static void GetRandomCards(ref CharacterCardID[] cardIDs)
        {
            CharacterCardDefinition[] definitions = CharacterCardDefinition.Definitions;
            if (cardIDs == null || definitions == null)
            {
                return;
            }
            for (int i = 0; i < cardIDs.Length;)
            {
                CharacterCardID characterCardID = definitions[UnityEngine.Random.Range(0, definitions.Length)].ID;
                bool alreadyDrawn = false;
                for (int j = 0; j < i; j++)
                {
                    if (characterCardID == cardIDs[j])
                    {
                        alreadyDrawn = true;
                        break;
                    }
                }
                if (!alreadyDrawn)
                {
                    cardIDs[i] = characterCardID;
                    i++;
                }
            }
        }
    }
}

/*
 * Holds the player's owned cards, hats and accessories, built from the item list the inventory
 * call returns. SetItems must run first: it sorts items by ItemClass into three dictionaries keyed
 * by enum ID, merges duplicate copies, asks PlayfabManager to repair them, and logs when the
 * inventory is empty or lacks the default card. GetLoadedCards then answers lookups as CardDataSO
 * objects, and SavePositions sends the selected outfit to the cloud script that stores it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;

namespace Assets.Scripts.Playfab
{
    public class InventoryServer
    {
        /// <summary>
        /// Set by SetItems before the items are parsed, so it stays true even if parsing later
        /// throws.
        /// </summary>
        public bool Loaded;

        const string SubTag_card = "Card";
        const string SubTag_hat = "Hat";
        const string SubTag_accessory = "Accessory";

        static InventoryServer _instance;

        List<ItemInstance> items;

        Dictionary<CharacterCardID, CardInfo<CharacterCardID>> ownedCharacterCards;
        Dictionary<HatID, CardInfo<HatID>> ownedHatCards;
        Dictionary<AccessoryID, CardInfo<AccessoryID>> ownedAccessoryCards;


        /// <summary>
        /// Created on first access with no data loaded; GetLoadedCards fails until SetItems has
        /// run, since the dictionaries are still null.
        /// </summary>
        public static InventoryServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InventoryServer();
                }

                return _instance;
            }
        }

        public void SetItems(List<ItemInstance> items)
        {
            this.items = items;

            // An empty list is only logged, and the method goes on with all three dictionaries
            // empty. For a newly created account the log adds the request time and the current UTC
            // time.
            if (items.Count <= 0)
            {
                string log = " Inventory is empty";
                if (Singleton<PlayfabManager>.Instance.NewlyCreated)
                {
                    log = "Newly Created Make Trouble request: " + Singleton<PlayfabManager>.Instance.timeRequest.ToString("yyyy dd.MM HH:mm:ss") + " Now is: " + DateTime.UtcNow.ToString("yyyy dd.MM HH:mm:ss") + log;
                }

                Debug.LogError(log);
            }

            // Shared by ref across all three item classes, so a hat or accessory whose ItemId
            // equals the default card ID also counts.
            bool PeasantFound = false;

            Loaded = true;
            // Fresh dictionaries on each call, so a reload replaces everything loaded before
            // instead of adding to it.
            ownedCharacterCards = new Dictionary<CharacterCardID, CardInfo<CharacterCardID>>();
            ownedHatCards = new Dictionary<HatID, CardInfo<HatID>>();
            ownedAccessoryCards = new Dictionary<AccessoryID, CardInfo<AccessoryID>>();

            List<string> duplicityCards = new List<string>();

            foreach (ItemInstance item in items)
            {
                // Items with no class, or with a class other than the three tags, are skipped.
                if (item.ItemClass == null)
                    continue;
                if (item.ItemClass.Equals(SubTag_card))
                {
                    AddLoadedCard(item, ownedCharacterCards, duplicityCards, ref PeasantFound);
                }
                else if (item.ItemClass.Equals(SubTag_hat))
                {
                    AddLoadedCard(item, ownedHatCards, duplicityCards, ref PeasantFound);
                }
                else if (item.ItemClass.Equals(SubTag_accessory))
                {
                    AddLoadedCard(item, ownedAccessoryCards, duplicityCards, ref PeasantFound);
                }
            }
            if (duplicityCards.Count > 0)
            {
                // Called once, after the whole list is read, with each extra copy's ItemId; three
                // copies of one card put its ID in the list twice.
                Singleton<PlayfabManager>.Instance.FixDuplicityInInventory(duplicityCards);
            }

            if (!PeasantFound)
            {
                string log = " Peasant not in inventory. Data: " + JsonWrapper.SerializeObject(items);
                if (Singleton<PlayfabManager>.Instance.NewlyCreated)
                {
                    log = "Newly Created Make Trouble request: " + Singleton<PlayfabManager>.Instance.timeRequest.ToString("yyyy dd.MM HH:mm:ss") + " Now is: " + DateTime.UtcNow.ToString("yyyy dd.MM HH:mm:ss") + log;
                }

                Debug.LogError(log);
            }
        }

        /// <summary>
        /// Item IDs must be member names or numbers of TID; anything else makes Enum.Parse throw,
        /// which ends SetItems with the dictionaries partly filled.
        /// </summary>
        void AddLoadedCard<TID>(ItemInstance item, Dictionary<TID, CardInfo<TID>> ownedCards, List<string> duplicityCards, ref bool PeasantFound)
        {
            var ID = (TID)Enum.Parse(typeof(TID), item.ItemId);
            if (!ownedCards.ContainsKey(ID))
            {
                var card = new CardInfo<TID>();
                card.ID = ID;

                if (item.ItemId == CardIDUtils.Default)
                    PeasantFound = true;

                // RemainingUses counts the owned copy too, so one is taken off and the result kept
                // at zero or above: 5 uses gives Count 4, and 1 or missing gives 0.
                card.Count = item.RemainingUses ?? 0;
                card.Count = Mathf.Max(card.Count - 1, 0);

                // With no lvl entry the first copy gets level 0; a non-numeric lvl value makes
                // int.Parse throw.
                if (item.CustomData != null)
                {
                    if (item.CustomData.ContainsKey("lvl"))
                        card.level = int.Parse(item.CustomData["lvl"]);
                    else
                        card.level = 0;
                }
                else
                    card.level = 0;

                ownedCards.Add(ID, card);
            }
            else //duplicity
            {
                duplicityCards.Add(item.ItemId);


                CardInfo<TID> CardOrigin = ownedCards[ID];
                // A duplicate without lvl data counts as level 1, unlike a first copy, and missing
                // uses count as 1, so numUses becomes 0.
                int newLevel = 1;
                int numUses = Mathf.Max((item.RemainingUses ?? 1) - 1, 0);
                if (item.CustomData != null)
                {
                    if(item.CustomData.ContainsKey("lvl"))
                        newLevel = int.Parse(item.CustomData["lvl"]);
                }

                // Only a stored card at level 0 can be replaced, and the duplicate's level and
                // count are taken together. Example: stored level 0 with Count 2 and a duplicate
                // with lvl 3 and 6 uses gives level 3, Count 5; a stored level of 2 is never
                // changed.
                if ((CardOrigin.level == 0 && CardOrigin.level < newLevel) ||       // If old level 0 && old level < new level 
                    (CardOrigin.level == 0 && newLevel == 1 && numUses > CardOrigin.Count)) //If old level 0 && newLevel 1 && new numUses > old numUses 
                {
                    CardOrigin.level = newLevel;
                    CardOrigin.Count = numUses;
                }
            }
        }

        public CardDataSO GetLoadedCards<TID>(TID cardID)
        {
            // The enum value is converted to int and cast to the concrete enum type to pick the
            // matching dictionary; any other TID throws.
            int intID = Convert.ToInt32(cardID);
            if (typeof(TID) == typeof(CharacterCardID))
                return GetLoadedCards((CharacterCardID)intID, ownedCharacterCards);
            else if (typeof(TID) == typeof(HatID))
                return GetLoadedCards((HatID)intID, ownedHatCards);
            else if (typeof(TID) == typeof(AccessoryID))
                return GetLoadedCards((AccessoryID)intID, ownedAccessoryCards);

            throw new Exception("unknown card ID type");
        }

        /// <summary>
        /// The ID name is always filled in; for an item not owned, Level, NumOfCards and Own keep
        /// CardDataSO's defaults.
        /// </summary>
        CardDataSO GetLoadedCards<TID>(TID id, Dictionary<TID, CardInfo<TID>> sourceDict)
        {
            var info = new CardDataSO();
            info.ID = id.ToString();

            if (sourceDict.ContainsKey(id))
            {
                CardInfo<TID> item = sourceDict[id];

                info.Level = item.level;
                info.NumOfCards = item.Count;
                info.Own = true;

                return info;
            }

            return info;
        }

        /// <summary>
        /// Sends the selected character's card, hat, shirt and accessory IDs by name to the
        /// SetCharacterSettings cloud script without waiting for the result. A null selection sends
        /// nothing, and a failed call is only logged, with no retry.
        /// </summary>
        public void SavePositions()
        {
            if (Assets.Scripts.Data.GlobalData.CampaignGlobalData.SelectedCharacter == null)
            {
                Debug.LogError("SelectedCharacter is null, cannot SavePositions()!");
                return;
            }

            var ch = Assets.Scripts.Data.GlobalData.CampaignGlobalData.SelectedCharacter;
            var request = new ExecuteCloudScriptRequest() { FunctionName = "SetCharacterSettings", FunctionParameter = new { CardID = ch.CardID.ToString(), HatID = ch.HatID.ToString(), ShirtID = ch.ShirtID.ToString(), AccessoryID = ch.AccessoryID.ToString() }, GeneratePlayStreamEvent = true };
            PlayFabClientAPI.ExecuteCloudScript(request,
                null,
                (PlayFabError error)=>
                {
                    Debug.LogError(error.ErrorMessage);
                });
        }
    }
}

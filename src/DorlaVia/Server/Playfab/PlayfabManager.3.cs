/*
 * Applies the server's title data, a map from section key to JSON text, to the game's global
 * definition stores. SetTitleData is the entry point. It sends the raw map to
 * SignalParseTitleData, then handles each known key in turn. Each value is deserialized and either
 * handed to a parser in this file or written straight into a singleton or GlobalData. A missing
 * key leaves that store as it was, and some missing keys are also logged. After all sections it
 * sets bCardDataLoaded and calls UpdateLoadingProgress, and AfterMatchDailyQuest separately runs a
 * server script after a match.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.AppData;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Utils;
using DorlaVia.Server.Core;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.Server.Playfab
{
    public partial class PlayfabManager : Singleton<PlayfabManager>, IServerLoginInterface
    {
        /// <summary>
        /// Sections are handled one after another and do not depend on each other, except that the
        /// perk presets come from the same JSON object as the perk definitions. The signal is
        /// dispatched with the raw map before any section is parsed.
        /// </summary>
        public void SetTitleData(Dictionary<string, string> data)
        {
            // A null or empty map returns here, before bCardDataLoaded is set or
            // UpdateLoadingProgress is called, so this call does not move loading forward.
            if (data == null || data.Count < 1)
            {
                Debug.LogError("Title data not load.");
                return;
            }
            SignalParseTitleData.Dispatch(data);
            if (data.ContainsKey("CardRarityStats"))
            {
                var jsonData = data["CardRarityStats"];
                // JsonUtility fills CardsStats fields by name, and SetConstant is only called when
                // that gives a non-null object.
                CardsStats cardStats = JsonUtility.FromJson<CardsStats>(jsonData);
                if (cardStats != null)
                    cardStats.SetConstant();
                else
                    Debug.LogError("Card Rarity stats not load corectly.");
            }
            else
            {
                Debug.LogError("Card Rarity stats not load.");
            }
            if (data.ContainsKey("CardDefinition"))
            {
                var jsonData = data["CardDefinition"];
                CardsDefinition cardsDef = JsonUtility.FromJson<CardsDefinition>(jsonData);
                if (cardsDef != null)
                    cardsDef.SetDef();
                else
                    Debug.LogError("Card Definition not load corectly.");
            }
            else
            {
                Debug.LogError("Card Definition not load.");
            }
            if (data.ContainsKey("EquipmentDefinition"))
            {
                var jsonData = data["EquipmentDefinition"];
                var cardsDef = Json.JsonWrapper.DeserializeObject<Json.JsonObject>(jsonData);
                // Each list starts with an entry for the Undefined ID at Common rarity, ahead of
                // the parsed entries. The arrays passed to SetNewDefinitions therefore hold that
                // entry even if the "Hats" or "Accessories" array is absent or none of its entries
                // parse.
                var hats = new List<HatDefinition>() { new HatDefinition() { ID = Assets.Scripts.Data.Character.HatID.Undefined, Rarity = RarityTag.Common } };
                var accs = new List<AccessoryDefinition>() { new AccessoryDefinition() { ID = Assets.Scripts.Data.Character.AccessoryID.Undefined, Rarity = RarityTag.Common } };

                ParseCardDefinitions(hats, cardsDef, "Hats");
                ParseCardDefinitions(accs, cardsDef, "Accessories");

                // The full hat and accessory definition sets are replaced by the new arrays, not
                // merged with earlier ones.
                ABaseCardDefinition<Assets.Scripts.Data.Character.HatID, HatDefinition>.SetNewDefinitions(hats.ToArray());
                ABaseCardDefinition<Assets.Scripts.Data.Character.AccessoryID, AccessoryDefinition>.SetNewDefinitions(accs.ToArray());
            }
            //Perks
            if (data.ContainsKey("PerkDefinition"))
            {
                var jsonData = data["PerkDefinition"];
                var cardsDef = Json.JsonWrapper.DeserializeObject<Json.JsonObject>(jsonData);
                // Unlike hats and accessories, perks get no Undefined entry first, so an absent or
                // unparsable "Perks" array installs an empty definition set.
                var perks = new List<PerkDefinition>();

                ParseCardDefinitions(perks, cardsDef, "Perks");

                ABaseCardDefinition<PerkID, PerkDefinition>.SetNewDefinitions(perks.ToArray());
                // SetSprites runs only after the new perk definitions have been installed.
                PerkDefinition.SetSprites();

                // The preset values are optional keys inside the same PerkDefinition object. Each
                // nested value is turned back into a string and deserialized again, and an absent
                // key keeps the preset's current value.
                if (cardsDef.ContainsKey("SlotUnlockReq"))
                {
                    Singleton<LeveledCardPresets>.Instance.PerkSlotUnlockRequirements = Json.JsonWrapper.DeserializeObject<int[]>(Convert.ToString(cardsDef["SlotUnlockReq"]));
                }
                if (cardsDef.ContainsKey("Prices"))
                {
                    Singleton<LeveledCardPresets>.Instance.PerkUpgradePrices = Json.JsonWrapper.DeserializeObject<LeveledCardPresets.PerkRarityPrices>(Convert.ToString(cardsDef["Prices"]));
                }
                if (cardsDef.ContainsKey("CardsInOfferPackage"))
                {
                    Singleton<LeveledCardPresets>.Instance.CardsInOfferPackage = Convert.ToInt32(cardsDef["CardsInOfferPackage"]);
                }
                if (cardsDef.ContainsKey("CardPrices"))
                {
                    Singleton<LeveledCardPresets>.Instance.PerkShopPrices = Json.JsonWrapper.DeserializeObject<int[]>(Convert.ToString(cardsDef["CardPrices"]));
                }
            }

            if (data.ContainsKey("CrossPromo"))
            {
                string jsonData = data["CrossPromo"];
                // CrossPromo is assigned before GetUserPublisherCPData is called, so that call
                // runs with the newly parsed manager in place.
                CrossPromo = JsonUtility.FromJson<CrossPromoManager>(jsonData);
                GetUserPublisherCPData();
            }
            if (data.ContainsKey("BossOpponents"))
            {
                var jsonData = data["BossOpponents"];
                SetBosses(jsonData);
            }
            else
            {
                Debug.LogError("Boss Opponents not load.");
            }
            if (data.ContainsKey("PriceDefinition"))
            {
                var jsonData = data["PriceDefinition"];
                // SetPriceTitleData is only reached when the key exists and its value is not null.
                if (jsonData != null)
                    Assets.Scripts.Core.Dough.Currency.Instance.SetPriceTitleData(jsonData);
                else
                    Debug.LogError("Price Definition not load corectly.");
            }
            else
            {
                Debug.LogError("Card Definition not load.");
            }
            if (data.ContainsKey("_appData"))
            {
                var jsonData = data["_appData"];
                SetAppData(jsonData);
            }
            if (data.ContainsKey("ChestDefinition"))
            {
                ParseChestDefinitions(data["ChestDefinition"]);
            }

            if (data.ContainsKey("ActivePromoCode"))
            {
                // The promo code string is stored exactly as received, without parsing.
                _actualPromoCode = data["ActivePromoCode"];
            }
            if (data.ContainsKey("DailyRewards"))
            {
                var jsonData = data["DailyRewards"];
                SetDailyRewards(jsonData);
            }
            if (data.ContainsKey("DailyQuestsDefinition"))
            {
                var jsonData = data["DailyQuestsDefinition"];
            }

            if (data.ContainsKey("LatestVersion"))
            {
                var jsonData = data["LatestVersion"]; //{"ver":"1.0.1","Rew":30}
                SetLatestVersion(jsonData);
            }
            if (data.ContainsKey("SubscriptionDefsV43"))
            {
                var jsonData = data["SubscriptionDefsV43"];
                ParseSubscribtionDefs(jsonData);
            }
            if (data.ContainsKey("PiggyBank"))
            {
                var jsonData = data["PiggyBank"];
                ParsePiggyBankDefs(jsonData);
            }

            if (data.ContainsKey("PotionsDefinition"))
            {
                var jsonData = data["PotionsDefinition"];
                ParsePotionsDefs(jsonData);
            }

            // The flag is set once the map is non-empty, whichever sections were present or logged
            // as missing.
            bCardDataLoaded = true;
            UpdateLoadingProgress();
        }
        /// <summary>
        /// Looks up one named array in an already parsed JSON object and appends each element,
        /// deserialized as TDef, to outputList. If the key is absent, the list is left untouched.
        /// Each element is deserialized on its own, so one bad entry does not lose the others. For
        /// example, with three entries where the second fails, the first and third are added and
        /// the error is logged.
        /// </summary>
        private void ParseCardDefinitions<TDef>(List<TDef> outputList, Json.JsonObject equipmentTitleData, string item)
        {

            object equipmentJson;
            if (equipmentTitleData.TryGetValue(item, out equipmentJson))
            {
                var defs = Json.JsonWrapper.DeserializeObject<Json.JsonArray>(Convert.ToString(equipmentJson));
                foreach (var r in defs)
                {
                    try
                    {
                        var def = Json.JsonWrapper.DeserializeObject<TDef>(Convert.ToString(r));
                        outputList.Add(def);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Unknown card definition - see details below");
                        Debug.LogError(ex);
                    }
                }
            }
        }
        /// <summary>
        /// Each top-level key is a chest name whose value is an object of overrides. The server
        /// only adjusts chests that already exist locally, found through GetChest by numeric ID.
        /// Entries with no ID, or with an ID that has no local chest, are logged and skipped, and
        /// the remaining chests are still processed.
        /// </summary>
        void ParseChestDefinitions(string rawData)
        {
            var chestDefinitions = Json.JsonWrapper.DeserializeObject<Json.JsonObject>(rawData);
            foreach (var entry in chestDefinitions)
            {
                var chestName = entry.Key;
                var jsonObj = Json.JsonWrapper.DeserializeObject<Json.JsonObject>(Convert.ToString(entry.Value));
                if (!jsonObj.ContainsKey("ID"))
                {
                    Debug.LogError("TitleData Chest definition for " + chestName + " has no ID!");
                    continue;
                }
                var chestId = (ChestID)Convert.ToInt32(jsonObj["ID"]);
                var chest = Assets.Scripts.Data.SoccerCurrency.SoccerInstance.GetChest(chestId);
                if (chest == null)
                {
                    Debug.LogError("Local definition not found for chest " + chestName);
                    continue;
                }
                if (jsonObj.ContainsKey("UT"))
                {
                    // UT is the unlock time in seconds and replaces the local value only when
                    // present.
                    chest.UnlockSeconds = Convert.ToInt32(jsonObj["UT"]);
                }
                if (jsonObj.ContainsKey("CR")) // ConditionalRewards
                {
                    var crSets = Json.JsonWrapper.DeserializeObject<Json.JsonArray>(Convert.ToString(jsonObj["CR"]));
                    // When CR is present, any earlier conditional reward on this chest is replaced
                    // by a new AND container, and each sub-set in the array adds one level-2
                    // reward to it.
                    chest.ConditionalReward = new ConditionalRewardLevel3 { Type = ConditionalRewardType.AND };
                    foreach (var subSet in crSets)
                    {
                        var crSet = Json.JsonWrapper.DeserializeObject<Json.JsonObject>(Convert.ToString(subSet));
                        // A sub-set without a T type key is skipped entirely and adds nothing.
                        if (!crSet.ContainsKey("T"))
                            continue;

                        var crReward = new ConditionalRewardLevel2();
                        // A T value other than "Card" or "Curr" matches no case, so the reward is
                        // still added, with only Probability possibly set.
                        switch (Convert.ToString(crSet["T"]))
                        {
                            case "Card":
                                crReward.Type = ConditionalRewardType.Card;
                                crReward.RandomCardAmount = new Assets.Scripts.Objects.LeveledCards.Reward.RandomCardAmount { IsRandom = true };
                                if (crSet.ContainsKey("IgnoreLock"))
                                    crReward.RandomCardAmount.IncludeLockedCards = Convert.ToBoolean(crSet["IgnoreLock"]);
                                if (crSet.ContainsKey("RT"))
                                {
                                    var raritySelect = Convert.ToString(crSet["RT"]);
                                    int rarityVal;
                                    // A numeric RT picks a random card of that rarity; for
                                    // example, "2" gives Type Random with Rarity (RarityTag)2. Any
                                    // other text is treated as a card name, converted with
                                    // CardIDUtils.ToEnum and given Type Specific.
                                    if (Int32.TryParse(raritySelect, out rarityVal)) //Selected by rarity
                                    {
                                        crReward.RandomCardAmount.Type = Assets.Scripts.Objects.LeveledCards.Reward.RandomCardAmount.RewardType.Random;
                                        crReward.RandomCardAmount.Rarity = (RarityTag)rarityVal;
                                    }
                                    else //Selected by name
                                    {
                                        crReward.RandomCardAmount.Type = Assets.Scripts.Objects.LeveledCards.Reward.RandomCardAmount.RewardType.Specific;
                                        crReward.RandomCardAmount.CardID = CardIDUtils.ToEnum(raritySelect);
                                    }
                                }
                                // Min and Max are optional, so an absent bound keeps the
                                // RandomCardAmount default.
                                if (crSet.ContainsKey("Min"))
                                    crReward.RandomCardAmount.MinAmount = Convert.ToInt32(crSet["Min"]);
                                if (crSet.ContainsKey("Max"))
                                    crReward.RandomCardAmount.MaxAmount = Convert.ToInt32(crSet["Max"]);
                                break;
                            case "Curr":
                                crReward.Type = ConditionalRewardType.Currency;
                                crReward.RandomCurrencyAmount = new Assets.Scripts.Core.Dough.Rewarding.RandomCurrencyAmount { IsRandom = true };
                                if (crSet.ContainsKey("CT"))
                                {
                                    var curr = Convert.ToString(crSet["CT"]);
                                    // The CT abbreviation is only mapped when it is a known
                                    // abbreviation; otherwise CurrencyID keeps its default.
                                    if (Assets.Scripts.Core.Dough.Currency.Instance.Abbreviations.ContainsKey(curr))
                                        crReward.RandomCurrencyAmount.CurrencyID = Assets.Scripts.Core.Dough.Currency.Instance.AbbreviationToCurrencyID[curr];
                                }
                                if (crSet.ContainsKey("Min"))
                                    crReward.RandomCurrencyAmount.MinAmount = Convert.ToInt64(crSet["Min"]);
                                if (crSet.ContainsKey("Max"))
                                    crReward.RandomCurrencyAmount.MaxAmount = Convert.ToInt64(crSet["Max"]);
                                break;
                        }
                        // P is optional, and without it the reward keeps the default probability
                        // of ConditionalRewardLevel2.
                        if (crSet.ContainsKey("P"))
                            crReward.Probability = Convert.ToSingle(crSet["P"]);
                        chest.ConditionalReward.Rewards.Add(crReward);
                    }
                }
            }
        }

        public void ParsePotionsDefs(string rawData)
        {
        }

        /// <summary>
        /// Reads "ver" and "Rew" from the LatestVersion object into
        /// GlobalData.ApplicationDataLoaded, and each key is optional. Because "ver" is read with
        /// an as-string cast, a non-string value stores null.
        /// </summary>
        void SetLatestVersion(string rawData)
        {
            var latestVersion = Json.JsonWrapper.DeserializeObject<Json.JsonObject>(rawData);
            if (latestVersion.ContainsKey("ver"))
            {
                var latestVer = latestVersion["ver"] as string;
                GlobalData.ApplicationDataLoaded.Ver = latestVer;
            }
            if (latestVersion.ContainsKey("Rew"))
            {
                var val = Convert.ToInt32(latestVersion["Rew"]);
                GlobalData.ApplicationDataLoaded.RewardUpdate = val;
            }
        }

        /// <summary>
        /// Any boss whose RewardCrowns is below 1 gets the shared GeneralRewardCrowns. For example,
        /// with a general value of 30, a boss with 0 gets 30 and a boss with 50 keeps 50. The boss
        /// list and the crown spacing then replace the values in GlobalData.
        /// </summary>
        void SetBosses(string rawData)
        {
            var deserializedObj = Json.JsonWrapper.DeserializeObject<BossDefinitionsWrapper>(rawData);
            foreach (var boss in deserializedObj.Bosses)
            {
                if (boss.RewardCrowns < 1)
                    boss.RewardCrowns = deserializedObj.GeneralRewardCrowns;
            }
            GlobalData.ApplicationDataLoaded.BossesForLeagues = deserializedObj.Bosses;
            GlobalData.ApplicationDataLoaded.CrownsSpaceAfterLeagues = deserializedObj.CrownsSpaceAfterLeagues;
        }
        /// <summary>
        /// Starts the AfterMatchDailyQuestUpdate server function at the configured
        /// CloudScriptRevision and returns without waiting. The result goes to the shared
        /// CloudScriptOkResponse and OnApiError handlers.
        /// </summary>
        public void AfterMatchDailyQuest()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "AfterMatchDailyQuestUpdate",
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            },
            CloudScriptOkResponse, OnApiError, null);
        }
        /// <summary>
        /// Builds the daily reward list from the "Rewards" array, keeping its order. If "Rewards"
        /// is missing or is not enumerable, DailyRewards is left unchanged. Each element is cast to
        /// a JSON object and read for "Name" and "Amount".
        /// </summary>
        private void SetDailyRewards(string rawData)
        {
            object rData;
            var recData = Json.JsonWrapper.DeserializeObject<Json.JsonObject>(rawData);
            recData.TryGetValue("Rewards", out rData);
            var currOutput = new List<Assets.Scripts.Core.Dough.CurrencyAmount>();

            var enumRData = rData as System.Collections.IEnumerable;
            if (enumRData != null)
            {
                foreach (object o in enumRData)
                {
                    object curr, amount;
                    var jsonObj = (Json.JsonObject)o;
                    jsonObj.TryGetValue("Name", out curr);
                    jsonObj.TryGetValue("Amount", out amount);

                    string saveId;
                    // Names found in Abbreviations are mapped to their save ID, and any other name
                    // is used as the save ID itself. SaveIDtoID then turns the save ID into the
                    // currency ID.
                    if (!Assets.Scripts.Core.Dough.Currency.Instance.Abbreviations.TryGetValue(curr.ToString(), out saveId))
                        saveId = curr.ToString();
                    currOutput.Add(new Assets.Scripts.Core.Dough.CurrencyAmount(
                        Assets.Scripts.Core.Dough.CurrencyUtils.SaveIDtoID(saveId),
                        Convert.ToInt64(amount)
                    ));
                }
                // The whole daily reward array is replaced at once, not appended to.
                Assets.Scripts.Core.Game.DailyRewardsMgr.DailyRewards = currOutput.ToArray();
            }
        }
    }
}

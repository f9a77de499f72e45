using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Playfab {
    public class CardInfo { public CardID ID; public int Count; public int level; }
    public class InventoryServer
    {
        public bool Loaded = false;
        private static InventoryServer _instance;
        private List<ItemInstance> items;
        private Dictionary<string, CardInfo> ownedCards;

        public static InventoryServer Instance {
            get { if (_instance == null) _instance = new InventoryServer(); return _instance; }
        }
        /// <summary>
        /// Rebuilds the owned-card map from scratch on every call, keeping only items whose class
        /// is "Card".
        /// </summary>
        public void SetItems(List<ItemInstance> items) {
            this.items = items;
            Loaded = true;
            ownedCards = new Dictionary<string, CardInfo>();
            foreach (var im in items) {
                if (im.ItemClass != null && im.ItemClass.Equals("Card")) {
                    var info = new CardInfo();
                    // ItemId must be a CardID name, or Enum.Parse throws. A repeated ItemId keeps
                    // the first entry.
                    info.ID = (CardID)Enum.Parse(typeof(CardID), im.ItemId);
                    info.Count = im.RemainingUses ?? 0;
                    // A null RemainingUses counts as 0. The stored count is uses minus one,
                    // floored at zero: 3 gives 2, while 1 or 0 give 0.
                    info.Count = Mathf.Max(info.Count - 1, 0);
                    // A missing "lvl" means level 1; a non-numeric value makes int.Parse throw.
                    if (im.CustomData != null && im.CustomData.ContainsKey("lvl"))
                    {
                        info.level = int.Parse(im.CustomData["lvl"]);
                    }
                    else
                    {
                        info.level = 1;
                    }
                    if (!ownedCards.ContainsKey(im.ItemId))
                        ownedCards.Add(im.ItemId, info);
                }
            }
        }
        /// <summary>
        /// Reads the keys SavePositions writes. An absent key resets that slot to Undefined, so
        /// missing data clears the slot instead of keeping the old card.
        /// </summary>
        public void SetCardsInTeam(Dictionary<string, string> data) {
            if (data.ContainsKey("TGS"))
            {
                CardID goalKeeper = CardDef.StringToID(data["TGS"]);
                CampaignGlobalData.GoalKeeperEnumID = goalKeeper;
            }
            else
            {
                CampaignGlobalData.GoalKeeperEnumID = CardID.Undefined;
            }
            if (data.ContainsKey("TAS"))
            {
                CardID attacker = CardDef.StringToID(data["TAS"]);
                CampaignGlobalData.AttackerEnumID = attacker;
            }
            else
            {
                CampaignGlobalData.AttackerEnumID = CardID.Undefined;
            }
            if (data.ContainsKey("TDS"))
            {
                CardID defender = CardDef.StringToID(data["TDS"]);
                CampaignGlobalData.DefenderEnumID = defender;
            }
            else
            {
                CampaignGlobalData.DefenderEnumID = CardID.Undefined;
            }
            if (data.ContainsKey("TMS"))
            {
                CardID mid = CardDef.StringToID(data["TMS"]);
                CampaignGlobalData.MidfielderEnumID = mid;
            }
            else
            {
                CampaignGlobalData.MidfielderEnumID = CardID.Undefined;
            }


            if (data.ContainsKey("AltTGS"))
            {
                CardID goalKeeper = CardDef.StringToID(data["AltTGS"]);
                CampaignGlobalData.AltGoalKeeperEnumID = goalKeeper;
            }
            else
            {
                CampaignGlobalData.AltGoalKeeperEnumID = CardID.Undefined;
            }
            if (data.ContainsKey("AltTAS"))
            {
                CardID attacker = CardDef.StringToID(data["AltTAS"]);
                CampaignGlobalData.AltAttackerEnumID = attacker;
            }
            else
            {
                CampaignGlobalData.AltAttackerEnumID = CardID.Undefined;
            }
            if (data.ContainsKey("AltTDS"))
            {
                CardID defender = CardDef.StringToID(data["AltTDS"]);
                CampaignGlobalData.AltDefenderEnumID = defender;
            }
            else
            {
                CampaignGlobalData.AltDefenderEnumID = CardID.Undefined;
            }
            if (data.ContainsKey("AltTMS"))
            {
                CardID mid = CardDef.StringToID(data["AltTMS"]);
                CampaignGlobalData.AltMidfielderEnumID = mid;
            }
            else
            {
                CampaignGlobalData.AltMidfielderEnumID = CardID.Undefined;
            }

        }

        /// <summary>
        /// SetItems must have run first, because ownedCards is null until then. An unowned ID
        /// returns a new object with only ID set and every other field at its default.
        /// </summary>
        public CardDataSO GetLoadedCards(string fullID) {        
            CardDataSO cardData = new CardDataSO();
            cardData.ID = fullID;
            if (ownedCards.ContainsKey(fullID)){
                CardInfo info = ownedCards[fullID];
                cardData.Level = info.level;
                cardData.NumOfCards = info.Count;
                cardData.Own = true;
                cardData.Unlck = true;
                return cardData;
            }
            return cardData;
        }

        public void UpdateSelectedCard(CardID cardID){
            var request = new UpdateUserDataRequest {
                Data = new Dictionary<string, string> {
                    {"STC", cardID.ToString() }
                },
            };
            // The result is ignored; a failed save is logged.
            PlayFabClientAPI.UpdateUserData(request, (result) => { },
                (error) => { Debug.LogError(error.GenerateErrorReport()); });
        }

        /// <summary>
        /// Writes all eight slots every time. An empty slot is stored as the text "Undefined".
        /// </summary>
        public void SavePositions() {
            var data = new Dictionary<string, string>();
            data.Add("TAS", CampaignGlobalData.AttackerEnumID.ToString());
            data.Add("TGS", CampaignGlobalData.GoalKeeperEnumID.ToString());
            data.Add("TMS", CampaignGlobalData.MidfielderEnumID.ToString());
            data.Add("TDS", CampaignGlobalData.DefenderEnumID.ToString());
            data.Add("AltTAS", CampaignGlobalData.AltAttackerEnumID.ToString());
            data.Add("AltTGS", CampaignGlobalData.AltGoalKeeperEnumID.ToString());
            data.Add("AltTMS", CampaignGlobalData.AltMidfielderEnumID.ToString());
            data.Add("AltTDS", CampaignGlobalData.AltDefenderEnumID.ToString());

            var request = new UpdateUserDataRequest {
                Data = data,
            };
            PlayFabClientAPI.UpdateUserData(request, (result) => { },
                (error) => { Debug.LogError(error.GenerateErrorReport()); });
        }
    }
}

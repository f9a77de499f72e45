using Assets.GalaxyEngine;
using Assets.Scripts.Core;
using Assets.Scripts.GUI.Display;
using Assets.Scripts.GUI.Windows;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.AbilityButtons;
using Assets.Scripts.Objects.LeveledCards.Button;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.DT;
using DorlaVia.CupSystem.Group;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class GameInitialization : MonoBehaviour
    {
        private void Start()
        {
            PlayfabManager.Instance.Login();

            // A pending bonus becomes a multiplier of 2 only once. Clearing the flag stops later
            // launches from applying it again.
            if (GlobalData.ApplicationData.DoubleCoins) {
                GlobalData.ApplicationData.CoinsMultiplier = 2;
                GlobalData.ApplicationData.DoubleCoins = false;
            }

            // This runs on every launch. The single save below also stores the bonus change.
            GlobalData.ApplicationData.AppOpenCount++;
            GlobalData.ApplicationDS.Save();

            // Having no owned cards marks a new player, who gets a starting squad that is saved
            // right away.
            if(LeveledCardPresets.Instance.GetNumOfOwnedCards() == 0)
            {
                GlobalData.CampaignGlobalData.CurrentLeveledCardID =
                    CardID.Barnetta;

                GlobalData.CampaignGlobalData.AttackerEnumID =
                    CardID.Barnetta;
                
                GlobalData.CampaignGlobalData.MidfielderEnumID =
                    CardID.Dzeko;
                
                GlobalData.CampaignGlobalData.DefenderEnumID =
                    CardID.Reyes;

                GlobalData.CampaignGlobalData.GoalKeeperEnumID =
                    CardID.Min;

                GlobalData.CampaignGlobalDS.Save();
            }

            // An ID of 0 counts as no current card. This fallback is not saved here.
            if(GlobalData.CampaignGlobalData.CurrentLeveledCardID == 0)
            {
                GlobalData.CampaignGlobalData.CurrentLeveledCardID =
                    CardID.Barnetta;
            }
        }
    }
}

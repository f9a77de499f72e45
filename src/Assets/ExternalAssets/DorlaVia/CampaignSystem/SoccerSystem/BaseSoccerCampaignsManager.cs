/*
 * Base of the single-player campaign manager: the main campaign manager, whose seasons are
 * SoccerSeasons. A match starts from its level settings (GetCampaignLevelSettings, given by the
 * subclass): the season and match are recorded as the last played and saved, the server hears of
 * the match (PlayfabManager.OnMatchStarting), OnMatchStarted is sent and the level screen opens
 * with the settings.
 */
using System;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class BaseSoccerCampaignsManager : ACampaignsManager
    {
        protected override bool IsMainManager
        {
            get { return true; }
        }

        /// <summary>
        /// Settings for playing the given match; null when it is unknown.
        /// </summary>
        public virtual ICampaignLevelSettings GetCampaignLevelSettings(string seasonID, string matchID)
        {
            return null;
        }

        public SoccerSeason GetSoccerSeason(string seasonID)
        {
            return GetSeason(seasonID) as SoccerSeason;
        }

        public SoccerMatch GetSoccerSeasonMatch(string seasonID, string matchID)
        {
            return GetSeasonMatch(seasonID, matchID) as SoccerMatch;
        }

        public override bool StartMatch(string seasonID, string matchID)
        {
            var lvlSettings = GetCampaignLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }
            return StartMatch(lvlSettings);
        }

        public bool StartMatch(ICampaignLevelSettings lvlSettings)
        {
            if (lvlSettings == null)
                return false;

            var campaignData = GlobalData.CampaignGlobalData;
            campaignData.LastCampID = lvlSettings.SeasonID;
            campaignData.LastCampMatchID = lvlSettings.MatchID;
            GlobalData.CampaignGlobalDS.Save();

            var campaignSettings = lvlSettings as CampaignLevelSettings;
            if (campaignSettings != null)
                Singleton<PlayfabManager>.Instance.OnMatchStarting(campaignSettings);

            OnMatchStarted.Dispatch();
            ScreenMgr.ChangeScreen(ScreenIDs.LEVEL_SCREEN, lvlSettings);
            return true;
        }
    }
}

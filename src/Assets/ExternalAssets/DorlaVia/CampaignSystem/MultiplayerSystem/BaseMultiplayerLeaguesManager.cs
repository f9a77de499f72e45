/*
 * Starts multiplayer league matches and maps crown counts to leagues. Every start path ends in
 * StartMatch(ICampaignLevelSettings), which records the season and match IDs as the last played,
 * saves campaign data, logs the selected card, fires OnMatchStarted and switches to the level
 * screen with the settings. Settings come from the virtual GetMultiplayerLevelSettings, which
 * returns null here, so a start succeeds only in a subclass that overrides it. Leagues and arenas
 * are base season and match objects cast to their multiplayer types.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.AI;
using Assets.Scripts.AI.Soccer;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using System;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [Serializable]
    public class BaseMultiplayerLeaguesManager : ACampaignsManager
    {
        public MultiplayerLeague GetMultiplayerLeague(string seasonID)
        {
            // This is a direct cast: a null season stays null, but a season of another type throws
            // InvalidCastException.
            return (MultiplayerLeague)GetSeason(seasonID);
        }

        public MultiplayerArena GetMultiplayerLeagueArena(string seasonID, string matchID)
        {
            return (MultiplayerArena)GetSeasonMatch(seasonID, matchID);
        }

        /// <summary>
        /// This takes the last selected seasonID and matchID that have been set and starts the match with it.
        /// </summary>
        public bool StartCurrentMatch()
        {
            string seasonID;
            string matchID;
            // A false return, a missing ID or a locked match all end in false without touching the
            // screen.
            if (GetCurrentMatch(out seasonID, out matchID))
            {
                if (!string.IsNullOrEmpty(seasonID) && !string.IsNullOrEmpty(matchID))
                {
                    if (GetSeason(seasonID).GetSeasonMatch(matchID).IsLocked)
                        return false;
                    return StartMatch(seasonID, matchID);
                }
            }
            return false;
        }

        public bool StartTournamentMatch()
        {
            string seasonID;
            string matchID;
            if (GetCurrentMatch(out seasonID, out matchID))
            {
                if (!string.IsNullOrEmpty(seasonID) && !string.IsNullOrEmpty(matchID))
                {
                    if (GetSeason(seasonID).GetSeasonMatch(matchID).IsLocked)
                        return false;
                    return StartTournamentMatch(seasonID, matchID);
                }
            }
            return false;
        }
        public virtual ICampaignLevelSettings GetMultiplayerLevelSettings(string seasonID, string matchID)
        {
            return null;
        }

        /// <summary>
        /// This takes the last selected seasonID and matchID that have been set and starts the match with it.
        /// </summary>
        public bool StartMatch()
        {
            string seasonID;
            string matchID;
            // Proceeds on whatever IDs GetCurrentMatch leaves; only null settings stop the start,
            // and the lock state plays no part here.
            GetCurrentMatch(out seasonID, out matchID);
            var lvlSettings = (MultiplayerLevelSettings)GetMultiplayerLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                // The log separates an opponent with no character from any other reason the
                // settings came back null.
                if (MultiplayerData.CurrentOpponent.Character == null)
                {
                    Debug.LogError("Loaded opponent with no cards!");
                }
                else
                {
                    Debug.LogErrorFormat("Match '{0}' in season '{1}' could not be loaded.", matchID, seasonID);
                }
                return false;
            }
            StartMatch(lvlSettings);
            return true;
        }

        public override bool StartMatch(string seasonID, string matchID)
        {
            var lvlSettings = GetMultiplayerLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }
            return StartMatch(lvlSettings);
        }

        public bool StartTournamentMatch(string seasonID, string matchID)
        {
            var lvlSettings = GetMultiplayerLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }
            var tournamentSettings = lvlSettings as MultiplayerLevelSettings;
            // The tournament flag is set on the same settings object that is then passed on, so
            // the level screen receives it.
            tournamentSettings.IsTournament = true;
            return StartMatch(tournamentSettings);
        }

        public bool StartMatch(ICampaignLevelSettings lvlSettings)
        {
            if (lvlSettings == null)
                return false;

            var CGD = GlobalData.CampaignGlobalData;
            CGD.LastCampID = lvlSettings.SeasonID;
            CGD.LastCampMatchID = lvlSettings.MatchID;
            // The last played IDs are saved to disk before the screen changes.
            GlobalData.CampaignGlobalDS.Save();

            // Card usage is logged only when a character is selected.
            if (CGD.SelectedCharacter != null)
                FirebaseManager.LogPlayerUsedCards(CGD.SelectedCharacter.CardID.ToString());

            OnMatchStarted.Dispatch();
            ScreenMgr.ChangeScreen(ScreenIDs.LEVEL_SCREEN, lvlSettings);
            return true;
        }

        public int GetUserLastUnlockedSeason(int crowns)
        {
            // Returns the number of leading seasons whose first-match crown threshold is below the
            // value, but never less than 1. With thresholds 0, 100 and 300, passing 150 returns 2,
            // and exactly 100 returns 1 because an equal value stops the loop; an empty list gives
            // 1.
            int newID = 1;
            for (int i = 0; i < Seasons.Count; i++)
            {
                var firstMatch = Seasons[i].GetFirstMatch();
                if (crowns <= firstMatch.CrownsRequirement.CrownsToUnlock)
                    break;
                newID = i + 1;
            }
            return newID;
        }

        public int GetLeagueIndexByCrowns(int crowns)
        {
            // Returns the zero-based index of the last league whose first-match threshold the
            // crowns reach. With thresholds 0, 100 and 300: 150 or exactly 100 crowns give 1, 500
            // gives 2 through the final return, crowns under the first threshold still give 0, and
            // an empty list gives -1.
            for (int i = 0; i < Seasons.Count; i++)
            {
                MultiplayerLeague season = (MultiplayerLeague)Seasons[i];
                if (season.GetFirstMatch().CrownsRequirement.CrownsToUnlock > crowns)
                {
                    return Mathf.Max(i - 1, 0);
                }
            }
            return Seasons.Count - 1;
        }
    }

    [Serializable]
    public class MultiplayerArena : ASeasonMatch
    {
        /// <summary>
        /// The inspector slider keeps the opponent scale between 1 and 4.
        /// </summary>
        [Range(1f, 4f)]
        public float OpponentScale = 1f;
    }
}

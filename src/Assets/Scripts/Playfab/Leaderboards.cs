/*
 * Builds the fixed set of leaderboards the game shows, each tied to one statistic name, and
 * returns them by LeaderboardType. When the player-centred board finishes loading, the local
 * player's entry in it gives PlayfabManager the rank and crown count, and the board then reports
 * itself done to the loading progress. The shared instance lives on the PlayfabManager singleton,
 * so Instance works only once that manager exists.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;

namespace Assets.Scripts.Playfab
{
    public class Leaderboards
    {
        public Leaderboard Global;
        public Leaderboard Player;
        public Leaderboard Country;
        public Leaderboard CampaignStars;
        public Leaderboard TournamentDaily;
        public Leaderboard TournamentWeekly;
        public Leaderboard TournamentMonthly;


        Dictionary<LeaderboardType, Leaderboard> LeaderboardByType;

        public Leaderboards()
        {
            // Global, Country and Player all read the same MPPoints statistic and differ only in
            // the other constructor arguments.
            Global = new Leaderboard("MPPoints", false, 100, false);
            Country = new Leaderboard("MPPoints", true, 20, true);

            Player = new Leaderboard("MPPoints", true, 100, false);

            CampaignStars = new Leaderboard("CampaignTotalStars", false, 100, false);

            TournamentDaily = new Leaderboard("tournament_daily_score", false, 100, false);
            TournamentWeekly = new Leaderboard("tournament_weekly_score", false, 100, false);
            TournamentMonthly = new Leaderboard("tournament_monthly_score", false, 100, false);

            // Only this board has a load listener, and its handler is the only place that sets
            // PlayerPosition and Crowns.
            Player.SignalOnLoaded.AddListener(OnPlayerLeaderboardLoaded);

            // LeaderboardType.none maps to null, so GetLeaderboard(none) returns null instead of
            // throwing.
            LeaderboardByType = new Dictionary<LeaderboardType, Leaderboard>()
            {
                {LeaderboardType.Global, Global},
                {LeaderboardType.YourPos, Player},
                {LeaderboardType.Country, Country},
                {LeaderboardType.CampaignStars, CampaignStars},
                {LeaderboardType.TournamentDaily, TournamentDaily},
                {LeaderboardType.TournamentWeekly, TournamentWeekly},
                {LeaderboardType.TournamentMonthly, TournamentMonthly},
                {LeaderboardType.none, null},
            };
        }

        public static Leaderboards Instance
        {
            get => Singleton<PlayfabManager>.Instance.Leaderboards;
        }

        void OnPlayerLeaderboardLoaded()
        {
            foreach (PlayerLeaderboardEntry leaderBoardOne in Player.Entries)
            {
                // Position is zero-based, hence the +1: Position 0 becomes PlayerPosition 1. If no
                // entry matches, PlayerPosition and Crowns keep their earlier values.
                if (leaderBoardOne.PlayFabId == Singleton<PlayfabManager>.Instance.PlayfabId)
                {
                    Singleton<PlayfabManager>.Instance.PlayerPosition = leaderBoardOne.Position + 1;
                    Singleton<PlayfabManager>.Instance.Crowns = leaderBoardOne.StatValue;
                    break;
                }
            }

            // Set even when the player was not found in the entries, so loading progress never
            // waits on the player being listed.
            PlayfabManager.bPlayerLeaderboardLoaded = true;
            Singleton<PlayfabManager>.Instance.UpdateLoadingProgress();
        }

        public Leaderboard GetLeaderboard(LeaderboardType type)
        {
            // A type missing from the map throws KeyNotFoundException, and none yields null, which
            // callers must handle.
            return LeaderboardByType[type];
        }
    }
    
}

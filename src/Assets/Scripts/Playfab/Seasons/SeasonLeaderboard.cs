using Assets.Scripts.Playfab.Data;

namespace Assets.Scripts.Playfab.Seasons
{
    public class SeasonLeaderboard : Leaderboard
    {
        /// <summary>
        /// The statistic name is the player's tier, or "Tier1" while season data is missing. At
        /// most 100 entries.
        /// </summary>
        public SeasonLeaderboard() : base(GetTier(), false, maxEntries: 100) { }

        public override void UpdateFromServer()
        {
            if (!DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.IsLoggedIn) return;

            // Re-read on every update, since the tier can change after construction.
            StatisticName = GetTier();

            IsLoading = true;
            CloudScript.Execute<PlayFab.ClientModels.GetLeaderboardResult>("GetSeasonLeaderboardForPlayer", new { ProfileConstraints }, OnSeasonLeaderboardReceived);
        }

        void OnSeasonLeaderboardReceived(PlayFab.ClientModels.GetLeaderboardResult result)
        {
            if (result != null)
                OnGetLeaderboardSuccess(result);
        }

        private static string GetTier()
        {
            return SeasonRewardsPlayfab.Instance != null && SeasonRewardsPlayfab.Instance.SeasonDataValue != null
                ? SeasonRewardsPlayfab.Instance.SeasonDataValue.Tier.ToString() : "Tier1";
        }

        public override string GetResetTimerID()
        {
            return "SeasonLeaderboard";
        }

        protected override void OnPlayerPositionLoaded(PlayFab.ClientModels.GetLeaderboardAroundPlayerResult result)
        {
            if (result.Leaderboard == null || result.Leaderboard.Count < 1)
                return;

            // The first returned entry is taken as the player's own.
            OwnEntry = result.Leaderboard[0];
            IsLoadingOwnPosition = false;

            SignalOnOwnPositionRefreshed.Dispatch();
        }
    }
}

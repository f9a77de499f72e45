/*
 * The leaderboards the game shows; Leaderboards.GetLeaderboard maps each to its board (none to
 * no board).
 */
namespace Assets.Scripts.Playfab
{
    public enum LeaderboardType
    {
        none,
        Global,
        YourPos,
        Country,
        CampaignStars,
        TournamentDaily,
        TournamentWeekly,
        TournamentMonthly
    }
}

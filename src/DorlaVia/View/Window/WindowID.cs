/*
 * The IDs windows are opened by. Each ID names a WindowDefinition in the window manager's list and
 * the window prefab under Resources/Windows/.
 */
namespace DorlaVia.View.Window
{
    public static class WindowID
    {
        public const string AfterLevel = "AfterLevel";
        public const string AfterLevelCampaign = "AfterLevelCampaign";
        public const string BoughtCurrency = "BoughtCurrency";
        public const string ChangeName = "ChangeName";
        public const string ChestSpeedup = "ChestSpeedup";
        public const string ClaimChest = "ClaimChest";
        public const string ClanCardDonations = "ClanCardDonations";
        public const string ClanCardsRequest = "ClanCardsRequest";
        public const string ClanChat = "ClanChat";
        public const string ClanClaimDonatedCards = "ClanClaimDonatedCards";
        public const string ClanInfo = "ClanInfo";
        public const string ClanLeaderboard = "ClanLeaderboard";
        public const string ClanMemberRequest = "ClanMemberRequest";
        public const string Confirmation = "Confirmation";
        public const string Controls = "Controls";
        public const string CreateClan = "CreateClan";
        public const string Credits = "Credits";
        public const string DailyRewards = "DailyRewards";
        public const string FreeCurrency = "FreeCurrency";
        public const string GlobalSettings = "GlobalSettings";
        public const string Languages = "Languages";
        public const string Leaderboard = "Leaderboard";
        public const string LeaderboardCampaign = "LeaderboardCampaign";
        public const string LeagueRewards = "LeagueRewards";
        public const string Leagues = "Leagues";
        public const string MatchHistory = "MatchHistory";
        public const string NetworkError = "NetworkError";
        public const string NewLeague = "NewLeague";
        public const string OfferPlayer = "OfferPlayer";
        public const string OtherClan = "OtherClan";
        public const string PiggyBank = "PiggyBank";
        public const string PlayerLevelUp = "PlayerLevelUp";
        public const string PlayerProfile = "PlayerProfile";
        public const string PlayerUpgraded = "PlayerUpgraded";
        public const string PreLevelWindow = "PreLevelWindow";
        public const string RateApp = "RateApp";
        public const string ReviveOffer = "ReviveOffer";
        public const string ServerOffer = "ServerOffer";
        public const string SettingsIngame = "SettingsIngame";
        public const string Shop = "Shop";
        public const string SingleOffer = "SingleOffer";
        public const string SpecialOffer = "SpecialOffer";
        public const string TournamentResult = "TournamentResult";
        public const string TournamentRewards = "TournamentRewards";
        public const string TutorialMain = "TutorialMain";
        public const string UpdateVersion = "UpdateVersion";
        public const string UpgradeCard = "UpgradeCard";
    }
}

/*
 * Settings the game reads from the server's title data when the player logs in (ad limits, offer
 * spacing, energy, rewards, tutorial thresholds, league bosses, the latest version). They are kept
 * in memory only; until the server's values arrive the defaults below apply.
 */
using Assets.Scripts.Core.Dough;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Data.AppData
{
    public class AppDataLoaded
    {
        /// <summary>
        /// Dispatched after FreeChestReady has been read from the player's data.
        /// </summary>
        public readonly Signal SignalOnFreeChestReady = new Signal();

        // Ads
        public int MaxSkippedAds;
        public int AddSkipAdOnWatch;
        public int MaxNumOfFoodAds;
        public int NumOfFoodPerVideoAd;
        public int NumMatchesBeforeShowDouble;

        // Offers
        public int OfferTimeSpaceShow;
        public CurrencyAmount FreeOffer = new CurrencyAmount(CurrencyID.Coins, 0);
        public bool FreeChestReady;

        // Switch offers
        public int BaseSwitchesCount;
        public int BuyNumSwitch;
        public int VideoBuyNumSwitch;
        public int MaxUsedVideoSwitch;

        // Energy
        public int MaxEnergyPoints;
        public int MatchEnergyPriceCmp;

        // Matches and progress
        public int MaxWinningStreak;
        public int MaxLosingStreak;
        public int XPPerWin;
        public int SuperpowerFromMatches;
        public int SuperpowerOpponentFromMatches;
        public int ShowLowKickFromMatches;
        public int OnboardingChestsUntilMatchesWon;

        // Leagues
        public BossDefinition[] BossesForLeagues = new BossDefinition[0];
        public int CrownsSpaceAfterLeagues;

        // Version check
        public string Ver;
        public int RewardUpdate;
    }
}

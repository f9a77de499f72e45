using System;

namespace Assets.Scripts.Utils.Analytics
{
    /// <summary>
    /// Single entry point for analytics. Each method forwards to Firebase, to Infinario, or to
    /// both, and that split differs per method.
    /// </summary>
    public static class GlobalAnalytics
    {
        public static void LogLinkClick(string linkOrID, bool rewarded)
        {
        }

        public static void LogNewScreen(string screenName, PuppetScreenClass screenClass)
        {
            FirebaseAnalyticsImpl.LogNewScreen(screenName, screenClass);
        }

        /// <summary>
        /// Firebase is logged first and receives only the context. Position, totals and reward
        /// details go to Infinario alone.
        /// </summary>
        public static void LogVideoAdWatch(VideoAdWatchContext context, int adPosition, int adsTotal, string rewardName, int rewardAmount)
        {
            FirebaseAnalyticsImpl.LogVideoAdWatch(context);
            
            // Every VideoAdWatchContext needs a case here. An unlisted one throws after the
            // Firebase event has already been sent, so Infinario never receives it.
            switch (context)
            {
                case VideoAdWatchContext.ChestSpeedUp:
                    break;

                case VideoAdWatchContext.AfterLevelReward:
                    break;

                case VideoAdWatchContext.ReviveOffer:
                    break;
                    
                case VideoAdWatchContext.FreeCoinsDouble:
                    break;

                case VideoAdWatchContext.FreeCommonCard:
                    break;

                case VideoAdWatchContext.FreeRareCard:
                    break;

                case VideoAdWatchContext.PiggyFeed:
                    break;
                    
                case VideoAdWatchContext.DailyRewardDouble:
                    break;

                case VideoAdWatchContext.DailyQuestDouble:
                    break;

                case VideoAdWatchContext.RewardedChestGift:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("context");
            }

            InfinarioAnalytics.VideoAdWatched(context.ToString(), adPosition, adsTotal, rewardName, rewardAmount);
        }

        /// <summary>
        /// The source becomes Firebase's "context" parameter, and type goes to Infinario only.
        /// Infinario is already called here, so also calling LogVirtualPayment records the payment
        /// there twice.
        /// </summary>
        public static void LogVirtualCurrencySpend(string type, string productName, string source, string currencyUsed, int amountUsed)
        {
            FirebaseAnalyticsImpl.LogVirtualCurrencySpend(source, productName, currencyUsed, amountUsed);
            InfinarioAnalytics.VirtualPayment(type, productName, source, currencyUsed, amountUsed);
        }

        public static void LogPiggyBankOpen(int moneyInPiggy, bool freeOpen)
        {
            FirebaseAnalyticsImpl.LogPiggyBankOpen(moneyInPiggy, freeOpen);
        }

        public static void LogDailyRewardClaimed(int dayIndex, bool doubleAmount)
        {
            FirebaseAnalyticsImpl.LogDailyRewardClaimed(dayIndex, doubleAmount);
        }

        public static void LogTutorialProgress(TutorialPart tutorialPart)
        {
            FirebaseAnalyticsImpl.LogTutorialProgress(tutorialPart);
        }

        public static void LogMatchesPlayed(int matches, bool won, int scoreDifference)
        {
            FirebaseAnalyticsImpl.LogMatchesPlayed(matches, won, scoreDifference);
        }

        public static void LogRevengeClick(long price)
        {
            FirebaseAnalyticsImpl.LogRevengeClick(price);
        }

        public static void LogQuestClick(string id, bool doubleAmount)
        {
            FirebaseAnalyticsImpl.LogQuestClick(id, doubleAmount);
        }

        public static void LogTournamentPayment(long price)
        {
            FirebaseAnalyticsImpl.LogTournamentPayment(price);
        }

        public static void LogPlayerUsedCards(string name)
        {
            FirebaseAnalyticsImpl.LogPlayerUsedCards(name);
        }

        public static void LogCardUpgrade(string card, int newLevel)
        {
            FirebaseAnalyticsImpl.LogCardUpgrade(card, newLevel);
        }

        public static void LogCardPurchase(string card, int price)
        {
            FirebaseAnalyticsImpl.LogCardPurchase(card, price);
        }

        public static void LogPromoCodeInsert(bool rewarded)
        {
            FirebaseAnalyticsImpl.LogPromoCodeInsert(rewarded);
        }

        public static void LogServerSpecialOfferShown(string offerID)
        {
            FirebaseAnalyticsImpl.LogServerSpecialOfferShown(offerID);
        }

        public static void LogRateApp(string action, string currencyName, int price)
        {
            InfinarioAnalytics.RatingPrompt();
        }

        /// <summary>
        /// Infinario receives the match mode as the text "tournament" or "league".
        /// </summary>
        public static void LogMatchStart(int nOfPlayerHeroes, int nOfEnemyHeroes, bool isTournament, int playerShields, int enemyShields)
        {
            InfinarioAnalytics.MatchStart(nOfPlayerHeroes, nOfEnemyHeroes, isTournament ? "tournament" : "league", playerShields, enemyShields);
        }

        public static void LogMatchEnd(int matchDuration, int autoplayDuration, string result,
            int playerScore, int enemyScore, bool isTournament, bool chestReceived, int revivesUsed,
            string aiSkillAverage, int playerTotalGoals, int enemyTotalGoals,
            int damageDealt, int damageReceived, int playerPowerupsCount,
            int playerDebuffCount, int enemyPowerupsCount,int enemyDebuffCount, int coinsEarned, 
            int playerShieldsStarting, int playerShieldsSpent, int enemyShieldsStarting, int enemyShieldsSpent)
        {
            InfinarioAnalytics.MatchEnd(matchDuration, autoplayDuration, result, playerScore, enemyScore,
                isTournament ? "tournament" : "league", chestReceived, revivesUsed, aiSkillAverage,
                playerTotalGoals, enemyTotalGoals, damageDealt, damageReceived, playerPowerupsCount,
                playerDebuffCount, enemyPowerupsCount, enemyDebuffCount, coinsEarned,
                playerShieldsStarting, playerShieldsSpent, enemyShieldsStarting, enemyShieldsSpent);

            // won is true only when result is exactly "won", compared case-sensitively.
            // scoreDifference comes from kills, not goals: 3 player kills and 5 enemy kills give
            // -2.
            if (isTournament)
            {
                FirebaseAnalyticsImpl.LogTournamentMatchEnded(result == "won", playerScore - enemyScore);
            }
            else
            {
                FirebaseAnalyticsImpl.LogMatchEnded(result == "won", playerScore - enemyScore);
            }
        }

        public static void LogRevive(string currencyType, int amount)
        {
            InfinarioAnalytics.Revive(currencyType, amount);
        }

        public static void LogReward(string currencyType, string itemName, int amount, string source)
        {
            InfinarioAnalytics.Reward(currencyType, itemName, amount, source);
        }

        public static void LogRealPayment(string source, string productID, string itemName, int baseCost, int grossAmount, string currency, string platform)
        {
            InfinarioAnalytics.RealPayment(source, productID, itemName, baseCost, grossAmount, currency, platform);
        }

        public static void LogVirtualPayment(string type, string productName, string source, string currencyUsed, int amountUsed)
        {
            InfinarioAnalytics.VirtualPayment(type, productName, source, currencyUsed, amountUsed);
        }

        public static void LogChestInteraction(string actionType, string chestType, bool usedSpeedup, int speedupCost)
        {
            InfinarioAnalytics.ChestInteraction(actionType, chestType, usedSpeedup, speedupCost);

            // Only the "open" action reaches Firebase, logged under the chest type. All other
            // actions go to Infinario only.
            if (actionType == "open")
            {
                FirebaseAnalyticsImpl.LogOpenedChests(chestType);
            }
        }

        public static void LogVideoAdClickedBase(string source)
        {
            InfinarioAnalytics.VideoAdClickedBase(source);
        }

        /// <summary>
        /// The enum name becomes Infinario's source. No Firebase event is sent for clicks.
        /// </summary>
        public static void LogVideoAdClicked(
            VideoAdWatchContext context,
            int adPosition,
            int adsTotal,
            string rewardName,
            int rewardAmount)
        {
            var source = context.ToString();
            InfinarioAnalytics.VideoAdClicked(source, adPosition, adsTotal, rewardName, rewardAmount);
        }

        public static void LogVideoAdWatchedBase(string source)
        {
            InfinarioAnalytics.VideoAdWatchedBase(source);
        }

        /// <summary>
        /// Infinario only. LogVideoAdWatch sends the same Infinario event plus a Firebase one, so
        /// calling both counts the watch twice in Infinario.
        /// </summary>
        public static void LogVideoAdWatched(string source, int adPosition, int adsTotal, string rewardName, int rewardAmount)
        {
            InfinarioAnalytics.VideoAdWatched(source, adPosition, adsTotal, rewardName, rewardAmount);
        }

        public static void LogInterstitialStatic(string source)
        {
            InfinarioAnalytics.InterstitialStatic(source);
        }

        /// <summary>
        /// Holds the latest step from LogTutorialStep so a skip can report where the player
        /// stopped. These are static and shared across all tutorials until the next step overwrites
        /// them. A skip before any step reports the initial values.
        /// </summary>
        private static string _lastTutorialStep = string.Empty;
        private static int _lastTutorialStepNum = 0;

        public static void LogTutorialStart(string tutorialName)
        {
            InfinarioAnalytics.TutorialStart(tutorialName);
        }

        /// <summary>
        /// Infinario gets the last recorded step. Firebase gets only the generic Skip part, with no
        /// step detail.
        /// </summary>
        public static void LogTutorialSkip()
        {
            InfinarioAnalytics.TutorialSkip(_lastTutorialStep, _lastTutorialStepNum);
            LogTutorialProgress(TutorialPart.Skip);
        }

        /// <summary>
        /// Stored here for LogTutorialSkip. Firebase receives only the tutorial name as "part", not
        /// the step number.
        /// </summary>
        public static void LogTutorialStep(string tutorialName, int stepNumber)
        {
            _lastTutorialStep = tutorialName;
            _lastTutorialStepNum = stepNumber;
            InfinarioAnalytics.TutorialStep(tutorialName, stepNumber);
            FirebaseAnalyticsImpl.LogTutorialProgress(tutorialName);
        }

        public static void LogHeroUpgradeBase(string name, int levelOld, int levelNew, string cardRarity)
        {
            InfinarioAnalytics.HeroUpgradeBase(name, levelOld, levelNew, cardRarity);
        }

        /// <summary>
        /// Firebase records this as a player level_up with character "playerlevel" and the hero's
        /// new level, not as a card upgrade.
        /// </summary>
        public static void LogHeroUpgrade(string name, int levelOld, int levelNew, string cardRarity,
            int damageOld, int damageNew, int healthOld, int healthNew, int cardsAmount, int cardsUsed, int coinsUsed)
        {
            InfinarioAnalytics.HeroUpgrade(name, levelOld, levelNew, cardRarity, 
                damageOld, damageNew, healthOld, healthNew, cardsAmount, cardsUsed, coinsUsed);
            FirebaseAnalyticsImpl.LogPlayerLevelUp(levelNew.ToString());
        }

        public static void LogLeaguePromote(int newLeague, string newLeagueName, int oldLeague, string oldLeagueName)
        {
            InfinarioAnalytics.LeaguePromote(newLeague, newLeagueName, oldLeague, oldLeagueName);
        }

        public static void LogLeagueDemote(int newLeague, string newLeagueName, int oldLeague, string oldLeagueName)
        {
            InfinarioAnalytics.LeagueDemote(newLeague, newLeagueName, oldLeague, oldLeagueName);
        }

        public static void LogRankUp(int newRank)
        {
            InfinarioAnalytics.RankUp(newRank);
        }

        public static void LogOfferView(string productID, string itemName, int baseCost, int grossAmount, string currency, string platform, string source)
        {
            InfinarioAnalytics.OfferView(productID, itemName, baseCost, grossAmount, currency, platform, source);
        }

        public static void LogOfferClick(string productID, string itemName, int baseCost, int grossAmount, string currency, string platform, string source)
        {
            InfinarioAnalytics.OfferClick(productID, itemName, baseCost, grossAmount, currency, platform, source);
        }

        public static void LogRosterChangeBase(
            int rosterSize,
            int rosterSizeActive,
            string heroOldName,
            string heroOldRarity,
            string heroNewName,
            string heroNewRarity)
        {
            InfinarioAnalytics.RosterChangeBase(rosterSize, rosterSizeActive, heroOldName, heroOldRarity, heroNewName, heroNewRarity);
        }

        public static void LogRosterChange(
            int rosterSize,
            int rosterSizeActive,
            string heroOldName,
            string heroOldRarity,
            int heroOldLevel,
            int heroOldHP,
            int heroOldDamage,
            string heroNewName,
            string heroNewRarity,
            int heroNewLevel,
            int heroNewHP, 
            int heroNewDamage)
        {
            InfinarioAnalytics.RosterChange(rosterSize, rosterSizeActive, heroOldName, heroOldRarity, heroOldLevel, heroOldHP, heroOldDamage,
                heroNewName, heroNewRarity, heroNewLevel, heroNewHP, heroNewDamage);
        }
    }
}

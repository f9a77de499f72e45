using Firebase.Analytics;

namespace Assets.Scripts.Utils.Analytics
{
    /// <summary>
    /// Wraps Firebase Analytics. Each method turns its arguments into Firebase parameters and logs
    /// exactly one event.
    /// </summary>
    public static class FirebaseAnalyticsImpl
    {
        /// <summary>
        /// These strings are the event names as they appear in Firebase. Renaming one starts a new
        /// event series instead of continuing the old one.
        /// </summary>
        public static string EventVideoAdWatchName = "video_ad_watched";
        public static string EventPiggyBankOpened = "piggy_bank_opened";
        public static string EventTutorialProgress = "tutorial_progress_v2";
        public static string EventPlayerMatchesPlayed = "matches_played";
        public static string EventMatchEnded = "match_ended";
        public static string EventRevengeClicked = "revenge_clicked";
        public static string EventUsedCards = "used_cards";
        public static string EventChestOpened = "chest_opened";
        public static string EventCardPurchased = "card_purchased";
        public static string EventTournamentPayment = "tournament_payment"; // price
        public static string EventTournamentMatch = "tournament_match_ended"; //win/sd
        public static string EventPromoCodeReward = "promo_code_inserted";
        public static string EventServerOfferShown = "server_special_offer_shown";
        public static string EventServerOfferBought = "server_special_offer_bought";
        public static string EventDailyRewardClaimed = "daily_reward_claimed";
        public static string EventQuestClaimed = "quest_claimed";
        /// <summary>
        /// This is only a prefix. LogBossFight appends the boss index, so boss 3 logs
        /// "boss_fight_3" and each boss gets its own event.
        /// </summary>
        public static string EventBossFight = "boss_fight_";


        public static void LogNewScreen(string screenName, PuppetScreenClass screenClass)
        {
            FirebaseAnalytics.SetCurrentScreen(screenName, screenClass.ToString());
        }

        /// <summary>
        /// Shares the standard level_up event with LogCardUpgrade. The character value
        /// "playerlevel" is what separates player levels from card names, and the level arrives
        /// here as a string.
        /// </summary>
        public static void LogPlayerLevelUp(string Level)
        {
            var parameters = new[]
            {
                new Parameter(FirebaseAnalytics.ParameterLevel, Level),
                new Parameter(FirebaseAnalytics.ParameterCharacter, "playerlevel")
            };
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp, parameters);
        }

        public static void LogVideoAdWatch(VideoAdWatchContext context)
        {
            FirebaseAnalytics.LogEvent(EventVideoAdWatchName, "context", context.ToString());
        }

        public static void LogVirtualCurrencySpend(string context, string itemName, string currencyId, long amount)
        {
            var parameters = new[]
            {
                new Parameter("context", context),
                new Parameter(FirebaseAnalytics.ParameterItemName, itemName),
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currencyId),
                new Parameter(FirebaseAnalytics.ParameterValue, amount)
            };
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, parameters);
        }

        /// <summary>
        /// openedForFree is sent as the text "True" or "False", not as 1/0 like the flags in other
        /// events.
        /// </summary>
        public static void LogPiggyBankOpen(int moneyInPiggy, bool freeOpen)
        {
            var parameters = new[]
            {
                new Parameter("moneyInside", moneyInPiggy),
                new Parameter("openedForFree", freeOpen.ToString())
            };
            FirebaseAnalytics.LogEvent(EventPiggyBankOpened, parameters);
        }

        public static void LogDailyRewardClaimed(int dayIndex, bool doubleAmount)
        {
            var parameters = new[]
            {
                new Parameter("day", dayIndex),
                new Parameter("doubled", doubleAmount ? 1 : 0)
            };
            FirebaseAnalytics.LogEvent(EventDailyRewardClaimed, parameters);
        }

        public static void LogTutorialProgress(TutorialPart tutorialPart)
        {
            FirebaseAnalytics.LogEvent(EventTutorialProgress, "part", tutorialPart.ToString());
        }

        /// <summary>
        /// Free-text steps share the "part" parameter with TutorialPart names. A step named like an
        /// enum value cannot be told apart from it.
        /// </summary>
        public static void LogTutorialProgress(string tutorialStep)
        {
            FirebaseAnalytics.LogEvent(EventTutorialProgress, "part", tutorialStep);
        }

        /// <summary>
        /// The count is sent twice, as a number and as text. scoreDifference is text here, while
        /// match_ended sends it as a number.
        /// </summary>
        public static void LogMatchesPlayed(int matches, bool won, int scoreDifference)
        {
            var parameters = new[]
            {
                new Parameter("count", matches),
                new Parameter("count_str", matches.ToString()),
                new Parameter("won", won ? 1 : 0),
                new Parameter("scoreDifference", scoreDifference.ToString())
            };
            FirebaseAnalytics.LogEvent(EventPlayerMatchesPlayed, parameters);
        }

        public static void LogMatchEnded(bool won, int scoreDifference)
        {
            var parameters = new[]
            {
                new Parameter("won", won ? 1 : 0),
                new Parameter("scoreDifference", scoreDifference)
            };
            FirebaseAnalytics.LogEvent(EventMatchEnded, parameters);
        }

        public static void LogRevengeClick(long price)
        {
            FirebaseAnalytics.LogEvent(EventRevengeClicked, "price", price);
        }

        /// <summary>
        /// doubled is the text "True"/"False" here, whereas daily_reward_claimed sends 1/0 under
        /// the same parameter name.
        /// </summary>
        public static void LogQuestClick(string id, bool doubleAmount)
        {
            var parameters = new[]
            {
                new Parameter("id", id),
                new Parameter("doubled", doubleAmount.ToString())
            };
            FirebaseAnalytics.LogEvent(EventQuestClaimed, parameters);
        }

        public static void LogTournamentPayment(long price)
        {
            FirebaseAnalytics.LogEvent(EventTournamentPayment, "price", price);
        }

        public static void LogTournamentMatchEnded(bool won, int scoreDifference)
        {
            var parameters = new[]
            {
                new Parameter("won", won ? 1 : 0),
                new Parameter("scoreDifference", scoreDifference)
            };
            FirebaseAnalytics.LogEvent(EventTournamentMatch, parameters);
        }

        public static void LogOpenedChests(string name)
        {
            FirebaseAnalytics.LogEvent(EventChestOpened, "name", name);
        }

        public static void LogPlayerUsedCards(string name)
        {
            FirebaseAnalytics.LogEvent(EventUsedCards, "name", name);
        }

        /// <summary>
        /// Logs level_up with the card name as character. To count only card upgrades, filter out
        /// the "playerlevel" character.
        /// </summary>
        public static void LogCardUpgrade(string card, int newLevel)
        {
            var parameters = new[]
            {
                new Parameter(FirebaseAnalytics.ParameterLevel, newLevel),
                new Parameter(FirebaseAnalytics.ParameterCharacter, card)
            };
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp, parameters);
        }

        public static void LogCardPurchase(string card, int price)
        {
            var parameters = new[]
            {
                new Parameter(FirebaseAnalytics.ParameterCharacter, card),
                new Parameter(FirebaseAnalytics.ParameterPrice, price)
            };
            FirebaseAnalytics.LogEvent(EventCardPurchased, parameters);
        }

        public static void LogPromoCodeInsert(bool rewarded)
        {
            FirebaseAnalytics.LogEvent(EventPromoCodeReward, "rewarded", rewarded ? 1 : 0);
        }

        public static void LogServerSpecialOfferShown(string offerID)
        {
            FirebaseAnalytics.LogEvent(EventServerOfferShown, "offerID", offerID);
        }

        public static void LogServerSpecialOfferBought(string offerID)
        {
            FirebaseAnalytics.LogEvent(EventServerOfferBought, "offerID", offerID);
        }

        /// <summary>
        /// won is a double (1.0 or 0.0) here, unlike the integer won flag in the match events.
        /// </summary>
        public static void LogBossFight(int bossIndex, bool won)
        {
            var parameters = new[]
            {
                new Parameter("won", won ? 1.0 : 0.0)
            };
            FirebaseAnalytics.LogEvent(EventBossFight + bossIndex, parameters);
        }
    }
}

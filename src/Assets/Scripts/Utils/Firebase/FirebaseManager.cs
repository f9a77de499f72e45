/*
 * Sends player events to Firebase Analytics. Each static method packs its arguments into named
 * parameters and logs one event, using either the game's own event names declared at the top or
 * Firebase's predefined event and parameter constants. The context enums are sent as their member
 * names through ToString. Apart from those event-name fields the class holds no state, and the
 * fields are public static and not readonly, so any code that assigns one changes the name logged
 * from then on. Yes/no values are mostly sent as 1 or 0 and in a few places as text.
 */
using Assets.Scripts.Core.Dough;
using Firebase.Analytics;
using Parameter = Firebase.Analytics.Parameter;

namespace Assets.Scripts.Utils.Firebase
{
    public static class FirebaseManager
    {
        /// <summary>
        /// Event names stay assignable at runtime, and each Log method reads the current value when
        /// it is called.
        /// </summary>
        public static string EventVideoAdWatchName = "video_ad_watched";
        public static string EventVideoAdClickName = "video_ad_clicked";
        
        public static string EventPiggyBankOpened = "piggy_bank_opened";
        public static string EventPiggyBankDowngraded = "piggy_bank_downgraded";
        /// <summary>
        /// A prefix that LogPiggyBankFilled completes by appending the tier, so tier "2" logs the
        /// event "piggy_bank_filled_2".
        /// </summary>
        public static string EventPiggyBankFilled = "piggy_bank_filled_";

        public static string EventTutorialProgress = "tutorial_progress_v2";
        public static string EventTutorialBegin = "tutorial_begin";
        public static string EventTutorialComplete = "tutorial_complete";

        public static string EventPlayerMatchesPlayed = "matches_played";
        public static string EventMatchEnded = "match_ended";
        public static string EventCampaignMatchEnded = "campaign_match_ended";
        public static string EventRevengeClicked = "revenge_clicked";

        public static string EventUsedCards = "used_cards";
        public static string EventChestOpened = "chest_opened";
        public static string EventCardPurchased = "card_purchased";
        public static string EventTournamentPayment = "tournament_payment";
        public static string EventTournamentMatch = "tournament_match_ended";

        public static string EventPromoCodeReward = "promo_code_inserted";
        public static string EventDailyQuestClicked = "daily_quest_clicked";
        public static string EventDailyRewardClaimed = "daily_reward_claimed";
        public static string EventCrossPromoShown = "cross_promo_shown";
        public static string EventCrossPromoAction = "cross_promo_action";
        
        public static string EventServerOfferShown = "server_special_offer_shown";
        public static string EventServerOfferBought = "server_special_offer_bought";
        public static string EventSpecialOfferShown = "special_offer_shown";
        public static string EventSpecialOfferBought = "special_offer_bought";
        public static string EventPurchaseContext = "purchase_context";
        
        public static string EventCardLevelUp = "card_level_up";
        public static string EventUpgradeCard = "upgrade_card";
        public static string EventCardTrade = "card_trade";
        public static string EventEvolveCard = "evolve_card";
        
        public static string EventClanCreated = "clan_created";
        public static string EventClanCardDonated = "clan_card_donate";
        public static string EventClanCardRequested = "clan_card_requested";
        
        public static string EventFirstPurchaseDays = "first_purchase_days";
        public static string EventFirstPurchaseMatchesWon = "first_purchase_matches_won";
        
        public static string EventSaveGoalOfferBought = "save_goal_offer_bought";

        public static string EventNotificationClicked = "notification_clicked";

        public static string EventAdInterstitial = "ad_interstitial";
        public static string EventAdRewardedVideo = "ad_rewarded_video";
        public static string EventAdBanner = "ad_banner";
        
        /// <summary>
        /// Sent as the "context" parameter by name, so renaming a member changes the string that
        /// reaches analytics while reordering members does not.
        /// </summary>
        public enum VideoAdWatchContext
        {
            FreeOfferDouble,
            ChestWoodenGift,
            ChestSilverGift,
            ChestGoldGift,
            ChestDiamondGift,
            QuestMoneyDouble,
            ChestSpeedUp,
            AfterLevelReward,
            ReviveOffer,
            FreeCoinsDouble,
            FreeCommonCard,
            FreeRareCard,
            PiggyFeed,
            DailyRewardDouble,
            SwapOffer,
            FoodOffer,
            RewardedChestGift,
            ChestRewardDouble,
            FreeRareCard_Instant,
            DailyQuestDouble,
            SaveGoalOffer,
            AfterLevelSkipAd,
            AfterLevelNoAds
        }
        
        /// <summary>
        /// Passed to LogVirtualCurrencySpend and sent as its name, so the same naming rule applies.
        /// </summary>
        public enum CurrencySpendContext
        {
            ShopVC,
            ShopChest,
            ShopCard,
            ChestSpeedup,
            PlayerUpgrade,
            ReviveOffer,
            SwapOffer,
            FoodOffer,
            PotionOffer,
            SaveGoalOffer
        }
        
        /// <summary>
        /// Its member name becomes the screen class string in LogNewScreen.
        /// </summary>
        public enum PuppetScreenClass
        {
            Gameplay,
            Menu
        }
        
        /// <summary>
        /// Each member name is sent as the "part" value of the tutorial progress event, so renaming
        /// one changes the reported string.
        /// </summary>
        public enum TutorialPart
        {
            _1_1_match1Start,
            _1_2_pressedLeft,
            _1_3_pressedUp,
            _1_4_reachedGhost,
            _1_5_pressedKick,
            _1_6_match1Won,
            
            _2_1_match2Start,
            _2_2_match2Won,
            _2_3_match2Continue,
            
            _3_1_chest1Start,
            _3_2_chest1End,
            
            _4_1_playerUpgStart,
            _4_2_playerUpgEnd,
            
            _5_1_match3Start,
            _5_2_match3Won,
            _5_3_match3Continue,
            
            _7_1_nameDialogOpened,
            _7_2_submittedName,
            _7_3_nameValid,
            _7_4_nameAvailable,
            _7b_nameDialogSkipped,
            
            Skip,
            
            TutCrashed
        }

        /// <summary>
        /// Logs the clicked notification's identifier as the single "id" parameter.
        /// </summary>
        public static void LogNotificationClicked(string notificationID)
        {
            var parameters = new[]
            {
                new Parameter("id", notificationID),
            };
            
            FirebaseAnalytics.LogEvent(EventNotificationClicked, parameters);
        }
        
        /// <summary>
        /// Sets the current screen, sending the enum's name such as "Menu" as the screen class.
        /// </summary>
        public static void LogNewScreen(string screenName, PuppetScreenClass screenClass)
        {
            FirebaseAnalytics.SetCurrentScreen(screenName, screenClass.ToString());
        }

        /// <summary>
        /// Uses Firebase's standard level-up event with the level as text and the character always
        /// set to the literal "playerlevel". Card level-ups go through LogCardUpgrade under their
        /// own event name instead.
        /// </summary>
        public static void LogPlayerLevelUp(string Level)
        {
            var parameters = new[]
            {
                new Parameter(FirebaseAnalytics.ParameterLevel, Level),
                new Parameter(FirebaseAnalytics.ParameterCharacter, "playerlevel"),
            };
            
            FirebaseAnalytics.LogEvent(
                FirebaseAnalytics.EventLevelUp,
                parameters
            );
        }

        /// <summary>
        /// Uses the single-parameter LogEvent overload, so the event carries only the context name.
        /// </summary>
        public static void LogVideoAdWatch(VideoAdWatchContext context)
        {
            FirebaseAnalytics.LogEvent(EventVideoAdWatchName, "context", context.ToString());
        }
        
        /// <summary>
        /// Logs that a video ad was asked for in the given context, before it is watched.
        /// </summary>
        public static void LogVideoAdClick(VideoAdWatchContext context)
        {
            FirebaseAnalytics.LogEvent(EventVideoAdClickName, "context", context.ToString());
        }

        /// <summary>
        /// Logs Firebase's standard virtual-currency spend event, with the currency given by its
        /// enum name and the amount as a long value.
        /// </summary>
        public static void LogVirtualCurrencySpend(CurrencySpendContext context, string itemName, CurrencyID currencyId, long amount)
        {
            var parameters = new[]
            {
                new Parameter("context", context.ToString()),
                new Parameter(FirebaseAnalytics.ParameterItemName, itemName),
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currencyId.ToString()),
                new Parameter(FirebaseAnalytics.ParameterValue, amount)
            };

            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, parameters);
        }

        /// <summary>
        /// openedForFree is sent as bool's text form, "True" or "False", while moneyInside stays a
        /// number.
        /// </summary>
        public static void LogPiggyBankOpen(int moneyInPiggy, bool freeOpen, string tier)
        {
            var parameters = new[]
            {
                new Parameter("moneyInside", moneyInPiggy),
                new Parameter("openedForFree", freeOpen.ToString()),
                new Parameter("tier", tier)
            };

            FirebaseAnalytics.LogEvent(EventPiggyBankOpened, parameters);
        }

        public static void LogPiggyBankDowngraded(string fromTier)
        {
            var parameters = new[]
            {
                new Parameter("fromTier", fromTier)                
            };

            FirebaseAnalytics.LogEvent(EventPiggyBankDowngraded, parameters);
        }
        
        /// <summary>
        /// The event name itself carries the tier. The float hours are widened to double for the
        /// parameter.
        /// </summary>
        public static void LogPiggyBankFilled(string tier, float hoursSinceCreated)
        {
            string eventName = EventPiggyBankFilled + tier;
            
            var parameters = new[]
            {
                new Parameter("filledInHours", (double)hoursSinceCreated), 
            };

            FirebaseAnalytics.LogEvent(eventName, parameters);
        }
        
        /// <summary>
        /// doubled is sent as 1 or 0 so it can be counted numerically.
        /// </summary>
        public static void LogDailyRewardClaimed(int dayIndex, bool doubleAmount)
        {
            var parameters = new[]
            {
                new Parameter("day", dayIndex),
                new Parameter("doubled", doubleAmount ? 1 : 0)
            };

            FirebaseAnalytics.LogEvent(EventDailyRewardClaimed, parameters);
        }
        
        /// <summary>
        /// Logged with no parameters.
        /// </summary>
        public static void LogTutorialBegin()
        {
            FirebaseAnalytics.LogEvent(EventTutorialBegin);
        }
        
        /// <summary>
        /// Sends the step's enum name, for example "_1_3_pressedUp", as the "part" value.
        /// </summary>
        public static void LogTutorialProgress(TutorialPart tutorialPart)
        {
            FirebaseAnalytics.LogEvent(EventTutorialProgress, "part", tutorialPart.ToString());
        }
        
        public static void LogTutorialComplete()
        {
            FirebaseAnalytics.LogEvent(EventTutorialComplete);
        }

        /// <summary>
        /// The count is sent both as a number and as text. Here scoreDifference is sent as text,
        /// while the other match-end methods send it as a number.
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

        /// <summary>
        /// Logs only when the count is exactly 10, 50 or 100, producing "matches_10x",
        /// "matches_50x" or "matches_100x" with no parameters. Any other count sends nothing.
        /// </summary>
        public static void LogTotalMatchesPlayed(int matches)
        {
            if(matches == 10 || matches == 50 || matches == 100)
            {
                string eventName = $"matches_{matches.ToString()}x";
                FirebaseAnalytics.LogEvent(eventName, null);
            }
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

        /// <summary>
        /// The "match" parameter holds the running total, and "match_str" encodes the position, so
        /// difficulty 2, season 1 and match 5 give "d2_s1_m5".
        /// </summary>
        public static void LogCampaignMatchEnded(int totalPlayed, int difficulty, int season, int match, bool won, int scoreDifference)
        {
            string stringParam = $"d{difficulty}_s{season}_m{match}";
            
            var parameters = new[]
            {
                new Parameter("match", totalPlayed),
                new Parameter("match_str", stringParam),
                
                new Parameter("won", won ? 1 : 0),
                new Parameter("scoreDifference", scoreDifference)
            };

            FirebaseAnalytics.LogEvent(EventCampaignMatchEnded, parameters);
        }
        
        public static void LogQuestClick(string id, string type)
        {
            var parameters = new[]
            {
                new Parameter("id", id),
                new Parameter("type", type),
            };

            FirebaseAnalytics.LogEvent(EventDailyQuestClicked, parameters);
        }

        /// <summary>
        /// Sends only the price, as a long.
        /// </summary>
        public static void LogRevengeClick(long price)
        {
            FirebaseAnalytics.LogEvent(EventRevengeClicked, "price", price);
        }

        public static void LogTournamentPayment(long price)
        {
            FirebaseAnalytics.LogEvent(EventTournamentPayment, "price", price);
        }
        
        /// <summary>
        /// Same shape as LogMatchEnded but under the tournament event name.
        /// </summary>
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
        /// Reuses Firebase's standard level and character parameter keys under the game's own card
        /// level-up event name.
        /// </summary>
        public static void LogCardUpgrade(string card, int newLevel)
        {
            var parameters = new[]
            {
                new Parameter(FirebaseAnalytics.ParameterLevel, newLevel),
                new Parameter(FirebaseAnalytics.ParameterCharacter, card)
            };
            
            FirebaseAnalytics.LogEvent(
                EventCardLevelUp,
                parameters
            );
        }

        /// <summary>
        /// Same parameters as LogCardUpgrade, logged under the card trade event.
        /// </summary>
        public static void LogCardTrade(string card, int newLevel)
        {
            var parameters = new[]
            {
                new Parameter(FirebaseAnalytics.ParameterLevel, newLevel),
                new Parameter(FirebaseAnalytics.ParameterCharacter, card)
            };
            
            FirebaseAnalytics.LogEvent(
                EventCardTrade,
                parameters
            );
        }
        
        public static void LogUpgradeCard(long price)
        {
            FirebaseAnalytics.LogEvent(EventUpgradeCard, "price", price);
        }
        
        public static void LogEvolveCard(long price)
        {
            FirebaseAnalytics.LogEvent(EventEvolveCard, "price", price);
        }
        
        public static void LogClanCreated()
        {
            FirebaseAnalytics.LogEvent(EventClanCreated);
        }

        public static void LogClanCardDonated()
        {
            FirebaseAnalytics.LogEvent(EventClanCardDonated);
        }

        public static void LogClanCardRequested()
        {
            FirebaseAnalytics.LogEvent(EventClanCardRequested);
        }
        
        /// <summary>
        /// The card name goes in the character key and the int price goes in Firebase's standard
        /// price key.
        /// </summary>
        public static void LogCardPurchase(string card, int price)
        {
            var parameters = new[]
            {
                new Parameter(FirebaseAnalytics.ParameterCharacter, card),
                new Parameter(FirebaseAnalytics.ParameterPrice, price)
            };
            
            FirebaseAnalytics.LogEvent(
                EventCardPurchased,
                parameters
            );
        }

        /// <summary>
        /// Success is sent as 1 or 0.
        /// </summary>
        public static void LogPromoCodeInsert(bool rewarded)
        {
            FirebaseAnalytics.LogEvent(EventPromoCodeReward, "rewarded", rewarded ? 1 : 0);
        }

        public static void LogCrossPromoShown(string cpName)
        {
            FirebaseAnalytics.LogEvent(EventCrossPromoShown, "name", cpName);
        }
        
        /// <summary>
        /// The meaning of the action number is left to the callers.
        /// </summary>
        public static void LogCrossPromoAction(string cpName, int action)
        {
            var parameters = new[]
            {
                new Parameter("name", cpName),
                new Parameter("action", action),
            };
            
            FirebaseAnalytics.LogEvent(EventCrossPromoAction, parameters);
        }

        public static void LogServerSpecialOfferShown(string offerID)
        {
            FirebaseAnalytics.LogEvent(EventServerOfferShown, "offerID", offerID);
        }

        public static void LogServerSpecialOfferBought(string offerID)
        {
            FirebaseAnalytics.LogEvent(EventServerOfferBought, "offerID", offerID);
        }

        public static void LogSpecialOfferShow(string offerID)
        {
            FirebaseAnalytics.LogEvent(EventSpecialOfferShown, "offerID", offerID);
        }

        public static void LogSpecialOfferBought(string offerID)
        {
            FirebaseAnalytics.LogEvent(EventSpecialOfferBought, "offerID", offerID);
        }

        public static void LogPurchaseContext(string data)
        {
            FirebaseAnalytics.LogEvent(EventPurchaseContext, "data", data);
        }

        /// <summary>
        /// The totals are derived here. Example: 3 of 5 matches won plus 2 of 4 campaign matches
        /// won gives TotalMatchesWon 5 and TotalMatchesPlayed 9. The event is logged under the
        /// first-purchase-days name.
        /// </summary>
        public static void LogFirstPurchase(float days, int matchesWon, int matchesPlayed, int cmpMatchesWon, int cmpMatchesPlayed)
        {
            var parameters = new Parameter[]
            {
                new Parameter("Days", days),
                new Parameter("MatchesWon", matchesWon),
                new Parameter("MatchesPlayed", matchesPlayed),
                new Parameter("CmpMatchesWon", cmpMatchesWon),
                new Parameter("CmpMatchesPlayed", cmpMatchesPlayed),
                new Parameter("TotalMatchesWon", matchesWon + cmpMatchesWon),
                new Parameter("TotalMatchesPlayed", matchesPlayed + cmpMatchesPlayed),
            };

            FirebaseAnalytics.LogEvent(EventFirstPurchaseDays, parameters);
        }

        /// <summary>
        /// Logs under the save-goal-offer-bought event name, with capitalised parameter keys passed
        /// straight to the params overload.
        /// </summary>
        public static void LogCancelGoal(string context, long price)
        {
            FirebaseAnalytics.LogEvent(
                EventSaveGoalOfferBought, 
                new Parameter("Context", context), 
                new Parameter("Price", price)
            );
        }

        /// <summary>
        /// The three ad methods each log a bare event with no parameters.
        /// </summary>
        public static void LogAdInterstitial()
        {
            FirebaseAnalytics.LogEvent(EventAdInterstitial);
        }

        public static void LogAdRewardedVideo()
        {
            FirebaseAnalytics.LogEvent(EventAdRewardedVideo);
        }

        public static void LogAdBanner()
        {
            FirebaseAnalytics.LogEvent(EventAdBanner);
        }
    }
}

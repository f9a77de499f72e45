/*
 * Holds event-name strings for tutorial, match, upgrade and briefcase events and declares logging
 * methods for them. None of these methods has a body, so calling any of them sends nothing and
 * returns at once, and the string fields are not read inside this class.
 */
using Assets.Scripts.SoccerMatchManager;

namespace Assets.Scripts.Utils.Firebase
{
    public static class FirebaseQueryController
    {
        public static string TutorialStepBaseString = "tutorial_step_";
        
        public static string MatchStartBaseString = "match_start_";
        public static string MatchEndBaseString = "match_end_";
        
        public static string SkipPlayerUpgradeString = "player_upgrade_speeded_up";
        
        public static string BriefcaseOpenedString = "briefcase_opened";
        public static string BriefcasePurchasedString = "briefcase_purchased";

        public static void LogTutorialStart()
        {

        }

        public static void LogTutorialEnd()
        {

        }

        public static void LogTutorialStep(int step)
        {
            
        }

        public static void LogMatchStart(int level, string character, int numOfStars, bool replayed)
        {

        }

        /// <summary>
        /// Takes the match outcome as the match manager's Result type alongside the score and
        /// replay details.
        /// </summary>
        public static void LogMatchEnd(int level, string character, int numOfStars, int goalsOpponent, int goalsPlayer, bool replayed, MatchManager.Result matchResult)
        {

        }

        public static void LogPlayerUpgrade(int quality, string character, int price)
        {

        }

        public static void LogVirtualCurrencyUsage(string itemName, string currencyName, int value)
        {

        }
        
        public static void LogBriefcaseOpened(string briefcaseName)
        {
            
        }

        public static void LogBriefcasePurchased(string briefcaseName, string currencyName, int price)
        {
            
        }
    }
}

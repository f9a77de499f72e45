/*
 * Compares one campaign match's unlocked stars with the count the server reports and, when they
 * differ, writes the server count into the local match. The two calls can come in either order:
 * values stored before a check are used at once, and a check asked for before any values arrive
 * waits and runs inside the next SetMatchStarsForCheck.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using System;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// Static class that checks the locally unlocked stars of a match against
    /// the value received from the server and overwrites the local value when they differ.
    /// </summary>
    public static class MatchStarsChecker
    {
        private static string _seasonID = null;
        private static int _matchIndex = 0;
        private static int _stars = 0;
        /// <summary>
        /// True while stored values wait for a check; each check uses them up, so one
        /// SetMatchStarsForCheck allows one check.
        /// </summary>
        private static bool _bSet = false;

        // Set when CheckMatchStars is called before SetMatchStarsForCheck;
        //  the check then runs as soon as the values are set
        private static bool _bCheckOnceSet = false;

        /// <summary>
        /// Sets the match stars for check.
        /// </summary>
        /// <param name="seasonID">The season identifier.</param>
        /// <param name="matchIndex">Index of the match.</param>
        /// <param name="stars">The stars.</param>
        public static void SetMatchStarsForCheck(string seasonID, int matchIndex, int stars)
        {
            _seasonID = seasonID;
            _matchIndex = matchIndex;
            _stars = stars;

            _bSet = true;
            if(_bCheckOnceSet)
            {
                _bCheckOnceSet = false;
                CheckMatchStars();
            }
        }

        /// <summary>
        /// Checks the match stars.
        /// </summary>
        public static void CheckMatchStars()
        {
            if (_bSet == false)
            {
                // Several checks asked for before any values arrive merge into one deferred check.
                _bCheckOnceSet = true;
                return;
            }
            // Cleared before the lookups, so an unknown season or match still uses up the values
            // and a later check waits for new ones.
            _bSet = false;

            ASeason season = ACampaignsManager.MainManager.GetSeason(_seasonID);
            if(season == null)
            {
                Debug.LogErrorFormat("Invalid season ID: \"{0}\"", _seasonID);
                return;
            }

            var match = season.GetSeasonMatch(_matchIndex);
            if(match == null)
            {
                Debug.LogErrorFormat("Invalid match index");
                return;
            }

            if (match.GetNumberOfUnlockedStars() == _stars)
                return;

            Debug.LogErrorFormat("Match stars check did not pass! Overwriting... Match at index {0} (indexed from 0) in season '{1}': local stars = {2}, remote stars = {3})",
                _matchIndex, _seasonID, match.GetNumberOfUnlockedStars(), _stars);

            // The server value wins in both directions: local 3 and remote 2 leaves the match at 2
            // stars.
            match.SetNumberOfUnlockedStars(_stars);
        }
    }
}

using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// Server stars and the check request can arrive in either order. A check made before any
    /// values arrive is remembered and runs as soon as SetMatchStarsForCheck supplies them.
    /// </summary>
    public static class MatchStarsChecker
    {
        private static string _seasonID = null;
        private static int _matchIndex, _stars;

        private static bool _bSet = false, _bCheckOnceSet = false;

        public static void SetMatchStarsForCheck(string seasonID, int matchIndex, int stars)
        {
            _seasonID = seasonID; _matchIndex = matchIndex; _stars = stars; _bSet = true;
            if (_bCheckOnceSet)
            {
                _bCheckOnceSet = false;
                CheckMatchStars();
            }
        }

        public static void CheckMatchStars()
        {
            if (!_bSet)
            {
                _bCheckOnceSet = true; return;
            }

            // Cleared before the lookups, so each set of values is checked once, even when the
            // season or match is not found.
            _bSet = false;

            ASeason season = ACampaignsManager.MainManager.GetSeason(_seasonID);
            if (season == null)
            {
                Debug.LogErrorFormat("Invalid season ID: \"{0}\"", _seasonID); return;
            }
            ASeasonMatch match = season.GetSeasonMatch(_matchIndex);
            if (match == null)
            {
                Debug.LogErrorFormat("Invalid match index"); return;
            }

            // On a mismatch the server value wins and overwrites the local stars.
            if (match.GetNumberOfUnlockedStars() == _stars) { return; }

            Debug.LogErrorFormat(
                "Match stars check did not pass! Overwriting... Match at index {0} (indexed from 0) in season '{1}': local stars = {2}, remote stars = {3})",
                _matchIndex, _seasonID, match.GetNumberOfUnlockedStars(), _stars);

            match.SetNumberOfUnlockedStars(_stars);
        }
    }
}

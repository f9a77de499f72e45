/*
 * Met when a match has been completed at every difficulty below the selected one: stars are a
 * running total of three per difficulty, so at difficulty 2 the match needs at least 6 stars.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Data;
using strange.extensions.signal.impl;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public class DifficultyCompletionRequirement : AUnlockRequirement
    {
        public int StarsPerDifficulty = 3;

        [NonSerialized]
        private ASeasonMatch _match;

        [NonSerialized]
        private Signal<int> _difficultyChanged;

        protected override int TargetCount
        {
            get { return StarsPerDifficulty * GlobalData.CampaignGlobalData.CurrentDifficulty; }
        }

        /// <summary>
        /// Follows the match's stars and the selected difficulty.
        /// </summary>
        public void LinkToMatch(ASeasonMatch match, Signal<int> difficultyChanged)
        {
            _match = match;
            _difficultyChanged = difficultyChanged;
            LinkToSourceObject(null);
        }

        protected override Action Link(ACampaignsManager aCampaignsManager)
        {
            var match = _match;
            var difficultyChanged = _difficultyChanged;
            if (match == null)
                return null;

            match.ChangeSignal.AddListener(OnMatchChange);
            if (difficultyChanged != null)
                difficultyChanged.AddListener(OnDifficultyChange);
            return () =>
            {
                match.ChangeSignal.RemoveListener(OnMatchChange);
                if (difficultyChanged != null)
                    difficultyChanged.RemoveListener(OnDifficultyChange);
            };
        }

        protected override int ReadCount()
        {
            return _match != null ? _match.GetNumberOfUnlockedStars() : 0;
        }

        private void OnMatchChange(ASeasonMatch match, CampaignMatchChangeType changeType)
        {
            Recount();
        }

        private void OnDifficultyChange(int difficulty)
        {
            // The target moved; announce progress so the match rechecks its lock.
            Recount(true);
        }
    }
}

/*
 * Met when a given season holds at least StarsToUnlock stars at the selected difficulty.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public class SeasonStarRequirement : AUnlockRequirement
    {
        public SeasonPresetID SeasonID;
        public int StarsToUnlock;

        [NonSerialized]
        private ASeason _season;

        public int CurrentStarsCount
        {
            get { return CurrentCount; }
        }

        protected override int TargetCount
        {
            get { return StarsToUnlock; }
        }

        protected override Action Link(ACampaignsManager aCampaignsManager)
        {
            _season = null;
            if (SeasonID == null)
                return null;

            var season = aCampaignsManager.GetSeason(SeasonID.Value);
            if (season == null)
                return null;

            _season = season;
            season.GlobalChangeSignal.AddListener(OnSeasonChange);
            return () => season.GlobalChangeSignal.RemoveListener(OnSeasonChange);
        }

        protected override int ReadCount()
        {
            return _season != null ? _season.GetNumberOfUnlockedStars() : 0;
        }

        private void OnSeasonChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            if (changeType == CampaignGlobalChangeType.SeasonStars || changeType == CampaignGlobalChangeType.ALL)
                Recount();
        }
    }
}

/*
 * Met when a given match of a given season holds at least StarsToUnlock stars.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public class MatchUnlockRequirement : AUnlockRequirement
    {
        public SeasonPresetID SeasonID;
        public CampaignMatchPresetID MatchID;
        public int StarsToUnlock = 1;

        [NonSerialized]
        private ASeasonMatch _match;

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
            _match = null;
            if (SeasonID == null || MatchID == null)
                return null;

            var match = aCampaignsManager.GetSeasonMatch(SeasonID.Value, MatchID.Value);
            if (match == null)
                return null;

            _match = match;
            match.ChangeSignal.AddListener(OnMatchChange);
            return () => match.ChangeSignal.RemoveListener(OnMatchChange);
        }

        protected override int ReadCount()
        {
            return _match != null ? _match.GetNumberOfUnlockedStars() : 0;
        }

        private void OnMatchChange(ASeasonMatch match, CampaignMatchChangeType changeType)
        {
            Recount();
        }
    }
}

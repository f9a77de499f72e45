/*
 * Met when the stars of all seasons of the manager, at every difficulty, reach StarsToUnlock.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public class TotalStarRequirement : AUnlockRequirement
    {
        public int StarsToUnlock;

        [NonSerialized]
        private ACampaignsManager _manager;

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
            _manager = aCampaignsManager;
            aCampaignsManager.OnDataChangeEvent += OnDataChange;
            return () => aCampaignsManager.OnDataChangeEvent -= OnDataChange;
        }

        protected override int ReadCount()
        {
            return _manager != null ? _manager.GetTotalStarsUnlocked() : 0;
        }

        private void OnDataChange(CampaignGlobalChangeType changeType)
        {
            if (changeType == CampaignGlobalChangeType.TotalStars || changeType == CampaignGlobalChangeType.ALL)
                Recount();
        }
    }
}

/*
 * Translates a change kind from one level of the campaign (saved object, match, season, reward)
 * into the kind the next level up announces.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    public static class ChangeTypeExtensions
    {
        public static CampaignMatchChangeType ToCampaignMatchType(this CampMatchSOChangeType changeType)
        {
            switch (changeType)
            {
                case CampMatchSOChangeType.Unlock:
                    return CampaignMatchChangeType.Unlock;
                case CampMatchSOChangeType.Stars:
                    return CampaignMatchChangeType.Stars;
                default:
                    return CampaignMatchChangeType.Reset;
            }
        }

        public static CampaignChangeType ToCampaignType(this CampaignSOChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignSOChangeType.Unlock:
                    return CampaignChangeType.Unlock;
                case CampaignSOChangeType.Stars:
                    return CampaignChangeType.Stars;
                default:
                    return CampaignChangeType.Reset;
            }
        }

        /// <summary>
        /// A match's change as its season tells it: unlocks and stars keep their meaning, anything
        /// else becomes a full refresh of the season.
        /// </summary>
        public static CampaignChangeType ToCampaignType(this CampaignMatchChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignMatchChangeType.Unlock:
                    return CampaignChangeType.MatchUnlock;
                case CampaignMatchChangeType.Stars:
                    return CampaignChangeType.Stars;
                case CampaignMatchChangeType.Reset:
                    return CampaignChangeType.Reset;
                default:
                    return CampaignChangeType.Explicit;
            }
        }

        public static CampaignGlobalChangeType ToCampaignGlobalType(this CampaignChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignChangeType.Unlock:
                    return CampaignGlobalChangeType.CampaignUnlock;
                case CampaignChangeType.MatchUnlock:
                    return CampaignGlobalChangeType.MatchUnlock;
                case CampaignChangeType.Stars:
                    return CampaignGlobalChangeType.SeasonStars;
                case CampaignChangeType.RewardUnlocked:
                    return CampaignGlobalChangeType.RewardUnlocked;
                case CampaignChangeType.RewardClaimed:
                    return CampaignGlobalChangeType.RewardClaimed;
                default:
                    return CampaignGlobalChangeType.ALL;
            }
        }

        public static CampaignChangeType ToCampaignType(this CampaignRewardChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignRewardChangeType.Unlock:
                    return CampaignChangeType.RewardUnlocked;
                case CampaignRewardChangeType.Claim:
                    return CampaignChangeType.RewardClaimed;
                default:
                    return CampaignChangeType.Explicit;
            }
        }

        public static CampaignGlobalChangeType ToCampaignGlobalType(this CampaignRewardChangeType changeType)
        {
            return changeType.ToCampaignType().ToCampaignGlobalType();
        }
    }
}

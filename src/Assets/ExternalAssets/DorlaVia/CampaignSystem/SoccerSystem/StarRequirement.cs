/*
 * One star goal of a campaign match beyond the win: its kind and the number it needs.
 */
using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class StarRequirement
    {
        public enum Requirement
        {
            Win,
            MinScoredGoals,
            MaxOpponentGoals
        }

        public Requirement RequirementType;
        public int RequirementValue;
    }
}

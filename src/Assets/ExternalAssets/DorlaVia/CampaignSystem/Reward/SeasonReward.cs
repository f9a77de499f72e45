/*
 * A season reward (a briefcase): what it gives, its icon, and when it unlocks (the base class).
 */
using System;
using Assets.Scripts.Data.ConditionalReward;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    [Serializable]
    public class SeasonReward : ASeasonReward
    {
        public MultiReward Reward;
        public Sprite RewardIcon;
    }
}

/*
 * Saved state of a soccer campaign season: its match states and its reward states, found by
 * position or ID. It is written to the season's own save file.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class SoccerSeasonSO : ASeasonSO
    {
        [SerializeField]
        private List<SoccerMatchSO> _matches = new List<SoccerMatchSO>();

        [SerializeField]
        private List<SeasonRewardSO> _rewards = new List<SeasonRewardSO>();

        public override void WriteDefaults()
        {
            base.WriteDefaults();
            _matches = new List<SoccerMatchSO>();
            _rewards = new List<SeasonRewardSO>();
        }

        public override ASeasonMatchSO AddMatch()
        {
            var matchSO = new SoccerMatchSO();
            _matches.Add(matchSO);
            return matchSO;
        }

        public override ASeasonMatchSO GetMatch(int index)
        {
            if (index >= 0 && index < _matches.Count)
                return _matches[index];
            return null;
        }

        public override ASeasonMatchSO GetMatch(string matchID)
        {
            for (int i = 0; i < _matches.Count; i++)
            {
                if (_matches[i].ID == matchID)
                    return _matches[i];
            }
            return null;
        }

        public override int GetMatchCount()
        {
            return _matches.Count;
        }

        /// <summary>
        /// The state of a reward, created on first use.
        /// </summary>
        public SeasonRewardSO GetReward(string rewardID)
        {
            for (int i = 0; i < _rewards.Count; i++)
            {
                if (_rewards[i].ID == rewardID)
                    return _rewards[i];
            }
            var reward = new SeasonRewardSO { ID = rewardID };
            _rewards.Add(reward);
            return reward;
        }
    }
}

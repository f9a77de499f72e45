/*
 * Keeps a league's saved match states in a list of SoccerMatchSO, created by AddMatch and found by
 * position or ID.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    public class MultiplayerLeagueSO : ASeasonSO
    {
        [SerializeField]
        private List<SoccerMatchSO> _matches;

        internal List<SoccerMatchSO> Matches
        {
            get { return _matches; }
        }

        public override void WriteDefaults()
        {
            base.WriteDefaults();
            // Every other method reads _matches, so WriteDefaults must run first; running it again
            // drops all added matches.
            _matches = new List<SoccerMatchSO>();
        }

        public override ASeasonMatchSO AddMatch()
        {
            var matchSO = new SoccerMatchSO();
            _matches.Add(matchSO);
            return matchSO;
        }

        public override ASeasonMatchSO GetMatch(int index)
        {
            // Only the upper bound is checked: a past-the-end index gives null, and a negative one
            // throws.
            if (index < _matches.Count)
                return _matches[index];
            return null;
        }

        public override ASeasonMatchSO GetMatch(string matchID)
        {
            // A linear search that returns the first match with an equal ID, or null.
            for (int i = 0; i < _matches.Count; i++)
            {
                var match = _matches[i];
                if (match.ID == matchID)
                    return match;
            }
            return null;
        }

        public override int GetMatchCount()
        {
            return _matches.Count;
        }
    }
}

/*
 * Holds one tournament history entry on a GameObject: leaderboard type, rank and diamond reward.
 */
using PlayFab;
using UnityEngine;

namespace Assets.Scripts.Playfab
    {
    public class TournamentHistory : MonoBehaviour
        {
        public LeaderboardType TournamentType;
        public int Rank;
        public int DiamondReward;
        }
    }

/*
 * Inspector-set record of one tournament result: leaderboard type, rank and diamond reward.
 */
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

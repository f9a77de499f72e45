/*
 * Saved state of one soccer season match (see ASeasonMatchSO).
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class SoccerMatchSO : ASeasonMatchSO
    {
    }
}

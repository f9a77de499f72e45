/*
 * The saved state of one season: its ID and the saved states of its matches, found by position or
 * ID.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
    public interface ISeasonSO
    {
        string ID { get; set; }
        Action<CampaignSOChangeType> OnChangeEvent { get; set; }
        ASeasonMatchSO AddMatch();
        ASeasonMatchSO GetMatch(int index);
        ASeasonMatchSO GetMatch(string matchID);
        int GetMatchCount();
        bool Save();
    }
}

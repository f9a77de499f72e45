/*
 * The pointer the campaign tutorial shows at the latest match: on enable it moves onto the node of
 * the campaign manager's latest match, when that node is on the screen.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class LastLevelPointerController : MonoBehaviour
    {
        public CampaignScrollController CampaignScrollController;

        private void OnEnable()
        {
            if (ACampaignsManager.MainManager == null)
            {
                return;
            }

            string seasonID = ACampaignsManager.MainManager.LatestSeasonID;
            string matchID = ACampaignsManager.MainManager.LatestMatchID;
            SeasonController[] seasons = CampaignScrollController != null
                ? CampaignScrollController.SeasonControllers
                : FindObjectsOfType<SeasonController>();
            if (seasons == null)
            {
                return;
            }

            for (int i = 0; i < seasons.Length; i++)
            {
                if (seasons[i] != null && seasons[i].UniqueID.Value == seasonID)
                {
                    SeasonMatchController match = seasons[i].GetMatchController(matchID);
                    if (match != null)
                    {
                        transform.position = match.transform.position;
                    }
                    return;
                }
            }
        }
    }
}

/*
 * One season's page of the campaign screen: the season it stands for and the match nodes on its
 * view. Setting SelectedMatchID marks that match's node as the selected one and unmarks the others.
 * On enable the page's briefcase is given its season.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.Scripts.Screens.CampaignScreen.Display;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class SeasonController : MonoBehaviour
    {
        public SeasonPresetID UniqueID = new SeasonPresetID();

        public SeasonView View;

        /// <summary>
        /// The season's match nodes; the ones under this object when left empty.
        /// </summary>
        public SeasonMatchController[] MatchControllers;

        /// <summary>
        /// The season's star briefcase, if the page has one.
        /// </summary>
        public BriefcaseRewardController Briefcase;

        private string _selectedMatchID;

        /// <summary>
        /// The match shown as selected, or null for none.
        /// </summary>
        public string SelectedMatchID
        {
            get { return _selectedMatchID; }
            set
            {
                _selectedMatchID = value;
                var matches = GetMatchControllers();
                for (int i = 0; i < matches.Length; i++)
                {
                    if (matches[i] != null)
                    {
                        matches[i].SetSelected(value != null && matches[i].UniqueID.Value == value);
                    }
                }
            }
        }

        private void Awake()
        {
            UniqueID.UpdateIDs();
        }

        private void OnEnable()
        {
            if (Briefcase != null)
            {
                Briefcase.Season = SoccerCampaignsManager.Instance.GetSeason(UniqueID.Value);
            }
        }

        /// <summary>
        /// The node of the match, or null when the season has none with the ID.
        /// </summary>
        public SeasonMatchController GetMatchController(string matchID)
        {
            var matches = GetMatchControllers();
            for (int i = 0; i < matches.Length; i++)
            {
                if (matches[i] != null && matches[i].UniqueID.Value == matchID)
                {
                    return matches[i];
                }
            }
            return null;
        }

        private SeasonMatchController[] GetMatchControllers()
        {
            if (MatchControllers == null || MatchControllers.Length == 0)
            {
                MatchControllers = GetComponentsInChildren<SeasonMatchController>(true);
            }
            return MatchControllers;
        }
    }
}

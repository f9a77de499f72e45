/*
 * One match node of a season's page. On enable and whenever the campaign data changes it shows the
 * match from the campaign manager: its number, the stars won, whether it is locked and whether it
 * is the latest match. Tapping an unlocked node selects the match through the manager's
 * SignalOnMatchSelected, which the campaign screen answers by opening the before-match pop-up.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Screens.CampaignScreen.Display;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class SeasonMatchController : MonoBehaviour
    {
        public CampaignMatchPresetID UniqueID = new CampaignMatchPresetID();

        /// <summary>
        /// The node's display; the SeasonMatchView on this object when left empty.
        /// </summary>
        public SeasonMatchView Display;

        /// <summary>
        /// Shown while this match is the selected one.
        /// </summary>
        public GameObject SelectionMark;

        private SeasonController _season;
        private ICampaignMatchDisplay _display;

        private void Awake()
        {
            UniqueID.UpdateIDs();
            _season = GetComponentInParent<SeasonController>();
            if (Display == null)
            {
                Display = GetComponent<SeasonMatchView>();
            }
            _display = Display;
        }

        private void OnEnable()
        {
            if (_display != null)
            {
                _display.OnClickEvent += OnClicked;
            }
            if (ACampaignsManager.MainManager != null)
            {
                ACampaignsManager.MainManager.OnDataChangeEvent += OnCampaignsDataChange;
            }
            Refresh();
        }

        private void OnDisable()
        {
            if (_display != null)
            {
                _display.OnClickEvent -= OnClicked;
            }
            if (ACampaignsManager.MainManager != null)
            {
                ACampaignsManager.MainManager.OnDataChangeEvent -= OnCampaignsDataChange;
            }
        }

        public void SetSelected(bool selected)
        {
            if (SelectionMark != null)
            {
                SelectionMark.SetActive(selected);
            }
        }

        private ASeasonMatch GetMatch()
        {
            if (ACampaignsManager.MainManager == null || _season == null)
            {
                return null;
            }
            return ACampaignsManager.MainManager.GetSeasonMatch(_season.UniqueID.Value, UniqueID.Value);
        }

        private void OnCampaignsDataChange(CampaignGlobalChangeType changeType)
        {
            Refresh();
        }

        /// <summary>
        /// Shows the match's state; a node whose match the manager does not know stays as it is.
        /// </summary>
        public void Refresh()
        {
            ASeasonMatch match = GetMatch();
            if (match == null || _display == null)
            {
                return;
            }

            bool locked = match.IsLocked;
            _display.SetLevelNumber(match.LevelNumber);
            _display.SetStars(match.GetNumberOfUnlockedStars());
            _display.SetLockedState(locked);
            _display.SetButtonEnabled(!locked);
            _display.SetLatestState(_season.UniqueID.Value == ACampaignsManager.MainManager.LatestSeasonID
                                    && UniqueID.Value == ACampaignsManager.MainManager.LatestMatchID);
        }

        private void OnClicked()
        {
            ASeasonMatch match = GetMatch();
            if (match == null || match.IsLocked)
            {
                return;
            }
            ACampaignsManager.MainManager.SignalOnMatchSelected.Dispatch(_season.UniqueID.Value, UniqueID.Value);
        }
    }
}

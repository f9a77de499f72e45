/*
 * Shows a campaign match's star requirements as "current/required" text and keeps them current.
 * SetMatch stores the season and match IDs, drops the handlers of any previous match, looks up the
 * new one and, while enabled, subscribes to the requirement events selected by the two flags. Each progress event
 * then redraws. OnEnable and OnDisable repeat the link and unlink, so handlers exist only while
 * the object is enabled.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.SoccerMatchManager;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class MatchRequirementDisplay : MonoBehaviour
    {
        [Header("Options")]
        public bool UpdateCampaignReq;

        public TextMeshProUGUI SeasonStarsText;

        public bool UpdateTotalReq;

        public TextMeshProUGUI TotalStarsText;

        private string _seasonID;
        private string _matchID;

        private SoccerMatch _soccerMatch;

        private void OnEnable()
        {
            Link();
            UpdateView();
        }

        private void OnDisable()
        {
            Unlink();
        }

        public void SetMatch(string seasonID, string matchID)
        {
            _seasonID = seasonID;
            _matchID = matchID;
            Unlink();
            if (isActiveAndEnabled)
            {
                Link();
                UpdateView();
            }
        }

        private void Link()
        {
            // Until SetMatch supplies both IDs, enabling links nothing and UpdateView draws
            // nothing.
            if (string.IsNullOrEmpty(_seasonID) || string.IsNullOrEmpty(_matchID))
            {
                return;
            }
            _soccerMatch = SoccerCampaignsManager.Instance.GetSoccerSeasonMatch(_seasonID, _matchID);
            // An unknown match leaves _soccerMatch null, so UpdateView keeps the old text.
            if (_soccerMatch == null)
            {
                return;
            }

            if (UpdateCampaignReq)
            {
                _soccerMatch.SeasonRequirement.OnProgressEvent += OnProgressChange;
            }
            if (UpdateTotalReq)
            {
                _soccerMatch.TotalStarRequirement.OnProgressEvent += OnProgressChange;
            }
        }

        private void Unlink()
        {
            if (_soccerMatch != null)
            {
                // Both handlers are removed whatever the flags say, because removing one that was
                // never added does nothing.
                _soccerMatch.SeasonRequirement.OnProgressEvent -= OnProgressChange;
                _soccerMatch.TotalStarRequirement.OnProgressEvent -= OnProgressChange;
                _soccerMatch = null;
            }
        }

        private void OnProgressChange()
        {
            UpdateView();
        }

        private void UpdateView()
        {
            if (_soccerMatch != null)
            {
                if (UpdateCampaignReq && SeasonStarsText != null)
                {
                    // For example, 3 of 10 season stars gives "3/10".
                    SeasonStarsText.text = string.Format("{0}/{1}", _soccerMatch.SeasonRequirement.CurrentStarsCount.ToString(), _soccerMatch.SeasonRequirement.StarsToUnlock.ToString());
                }
                if (UpdateTotalReq && TotalStarsText != null)
                {
                    TotalStarsText.text = string.Format("{0}/{1}", _soccerMatch.TotalStarRequirement.CurrentStarsCount.ToString(), _soccerMatch.TotalStarRequirement.StarsToUnlock.ToString());
                }
            }
        }
    }
}

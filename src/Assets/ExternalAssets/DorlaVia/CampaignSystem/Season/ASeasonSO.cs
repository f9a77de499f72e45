/*
 * Base of a season's saved state: the season ID, the saved match states that subclasses keep, and a
 * change event. Saving goes to whatever storage listens (see ASaveObject).
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using DorlaVia.Saving;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
    [Serializable]
    public abstract class ASeasonSO : ASaveObject, ISeasonSO
    {
        [SerializeField]
        private string _id;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        #region Signals
        private event Action<CampaignSOChangeType> ChangeEvent;

        public Action<CampaignSOChangeType> OnChangeEvent
        {
            get { return ChangeEvent; }
            set { ChangeEvent = value; }
        }

        protected void DispatchChange(CampaignSOChangeType changeType)
        {
            if (ChangeEvent != null)
                ChangeEvent(changeType);
        }
        #endregion

        public override void WriteDefaults()
        {
        }

        public abstract ASeasonMatchSO AddMatch();
        public abstract ASeasonMatchSO GetMatch(int index);
        public abstract ASeasonMatchSO GetMatch(string matchID);
        public abstract int GetMatchCount();

        /// <summary>
        /// Sets every match back to the given state and announces one Reset.
        /// </summary>
        public void ResetMatches(bool unlocked, int stars)
        {
            for (int i = 0; i < GetMatchCount(); i++)
            {
                GetMatch(i).Reset(unlocked, stars);
            }
            DispatchChange(CampaignSOChangeType.Reset);
        }
    }
}

/*
 * Stores one season reward's saved state (ID, unlocked and claimed flags) and raises a change event
 * when either flag actually changes.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    [Serializable]
    public class SeasonRewardSO
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private bool _unlocked;

        [SerializeField]
        private bool _claimed;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool Unlocked
        {
            get { return _unlocked; }
            set
            {
                if (_unlocked != value)
                {
                    _unlocked = value;
                    if (ChangeEvent != null)
                        ChangeEvent(CampaignRewardChangeType.Unlock);
                }
            }
        }

        public bool Claimed
        {
            get { return _claimed; }
            set
            {
                if (_claimed != value)
                {
                    _claimed = value;
                    if (ChangeEvent != null)
                        ChangeEvent(CampaignRewardChangeType.Claim);
                }
            }
        }

        #region Signals
        private event Action<CampaignRewardChangeType> ChangeEvent;

        public Action<CampaignRewardChangeType> OnChangeEvent
        {
            get { return ChangeEvent; }
            set { ChangeEvent = value; }
        }
        #endregion
    }
}

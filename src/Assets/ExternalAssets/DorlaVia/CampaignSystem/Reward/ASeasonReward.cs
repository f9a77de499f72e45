/*
 * Base for a season reward whose unlocked and claimed state lives in a SeasonRewardSO.
 * LinkRequirementObjects ties the season star requirement to OnRequirementsChange, which marks the
 * reward unlocked the first time an enabled requirement is met. Assigning SeasonRewardSO reroutes
 * the SO's change event into this reward's ChangeSignal, and claiming goes through SetClaimed.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using strange.extensions.signal.impl;
using System;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    /// <summary>
    /// Basic season reward class
    /// </summary>
    [Serializable]
    public abstract class ASeasonReward
    {
        public CampaignRewardPresetID PresetID;
        public SeasonStarRequirement CompletionSeasonRequirement;
        [SerializeField]
        private SeasonRewardSO _seasonRewardSO;
        private readonly Signal<ASeasonReward, CampaignRewardChangeType> _changeSignal = new Signal<ASeasonReward, CampaignRewardChangeType>();

        #region GET/SET

        public bool IsRequirementCompleted
        {
            get 
            {
                if (_seasonRewardSO != null)
                    return _seasonRewardSO.Unlocked;
                return false;
            }
            // Only OnRequirementsChange sets this; with no SO the write is dropped.
            private set 
            {
                if (_seasonRewardSO != null)
                    _seasonRewardSO.Unlocked = value;
            }
        }

        public SeasonRewardSO SeasonRewardSO
        {
            get { return _seasonRewardSO; }
            set
            {
                // Unsubscribing from the old SO first keeps one handler when the same SO is
                // reassigned; Explicit is dispatched even for null.
                if (_seasonRewardSO != null)
                    _seasonRewardSO.OnChangeEvent -= OnRewardClaimedChange;
                _seasonRewardSO = value;
                if (_seasonRewardSO != null)
                    _seasonRewardSO.OnChangeEvent += OnRewardClaimedChange;
                DispatchChangeSignal(CampaignRewardChangeType.Explicit);
            }
        }
        #endregion

        #region Signals
        public Signal<ASeasonReward, CampaignRewardChangeType> ChangeSignal
        {
            get { return _changeSignal; }
        }

        public void DispatchChangeSignal(CampaignRewardChangeType changeType)
        {
            _changeSignal.Dispatch(this, changeType);
        }
        #endregion

        #region Core
        public void LinkRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            // The handler is attached before linking, so an unlock raised while linking is
            // handled.
            CompletionSeasonRequirement.OnUnlockEvent += OnRequirementsChange;
            CompletionSeasonRequirement.LinkToSourceObject(aCampaignsManager);
        }

        private void OnRequirementsChange()
        {
            // Only a false-to-true step happens here; nothing in this class sets the flag back to
            // false.
            if(_seasonRewardSO != null && !_seasonRewardSO.Unlocked && CompletionSeasonRequirement.Enabled && CompletionSeasonRequirement.Unlocked)
            {
                IsRequirementCompleted = true;
            }
        }

        public bool IsClaimed()
        {
            if (_seasonRewardSO == null)
                return false;
            return _seasonRewardSO.Claimed;
        }

        public bool SetClaimed(bool state)
        {
            // False means there is no SO to store the state; true covers both a real change and a
            // value that was already set.
            if (_seasonRewardSO == null) return false;

            if (_seasonRewardSO.Claimed == state) return true;
            _seasonRewardSO.Claimed = state;
            
            return true;
        }

        private void OnRewardClaimedChange(CampaignRewardChangeType changeType)
        {
            // Passes the SO's change kind through unchanged, with this reward as sender.
            DispatchChangeSignal(changeType);
        }
        #endregion
    }
}

/*
 * Holds one season match's settings, while its unlock flag and star total live in a separate
 * ASeasonMatchSO. Assigning MatchSO forwards the SO's change event into this match's ChangeSignal,
 * so listeners hear about unlock, star and reset changes. The Link methods subscribe to each
 * unlock requirement, and any change in one reruns OnRequirementsChange. That method combines all
 * enabled requirements and writes the result into the SO's Unlocked flag. Stars are one running
 * total across difficulties, three per difficulty.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.SoccerMatchManager;
using strange.extensions.signal.api;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Match
{
    [Serializable]
    public abstract class ASeasonMatch
    {        
        public CampaignMatchPresetID UniqueID;
        public bool NoLock;
        public MatchUnlockRequirement MatchRequirement;
        public SeasonStarRequirement SeasonRequirement;
        public TotalStarRequirement TotalStarRequirement;
        public CrownsRequirement CrownsRequirement;
        public DifficultyCompletionRequirement DifficultyCompletionReq;
        public int StarsMaximum = 3;
        /// <summary>
        /// Same level number should share the same stats and crowns - select color, power up tooltips, etc.. Use it along with Season SO to know what stats to display
        /// </summary>
        public int LevelNumber = 1;

        [SerializeField]
        private ASeasonMatchSO _matchSO;
        private readonly Signal<ASeasonMatch, CampaignMatchChangeType> _changeSignal = new Signal<ASeasonMatch, CampaignMatchChangeType>();

        public PowerUpPreset PowerUpPreset;

        public int MaxPowerUps = 2;
        public int OpponentShields = 5;
        public List<LevelObjectID> LevelObjects = new List<LevelObjectID>();
        public int MatchTime = 45;

        #region GET/SET
        public bool IsUnlocked
        {
            get
            {
                // NoLock short-circuits, so a lockable match reads _matchSO and needs it assigned
                // before this is asked.
                return NoLock || _matchSO.Unlocked;
            }
        }

        public bool IsLocked
        {
            get
            {
                return !IsUnlocked;
            }
        }

        public ASeasonMatchSO MatchSO
        {
            get { return _matchSO; }
            set
            {
                // Detaching from the old SO first means reassigning the same SO leaves one
                // handler, not two; the Explicit signal is sent even when the new value is null.
                if (_matchSO != null)
                    _matchSO.OnChangeEvent -= OnMatchSOChange;
                _matchSO = value;
                if (_matchSO != null)
                    _matchSO.OnChangeEvent += OnMatchSOChange;
                DispatchChangeSignal(CampaignMatchChangeType.Explicit);
            }
        }
        #endregion
        
        #region Signals
        public Signal<ASeasonMatch, CampaignMatchChangeType> ChangeSignal
        {
            get { return _changeSignal; }
        }
        public void DispatchChangeSignal(CampaignMatchChangeType changeType)
        {
            _changeSignal.Dispatch(this, changeType);
        }
        /// <summary>
        /// Translates the SO's change kind into the match-level kind and re-sends it with this
        /// match as sender.
        /// </summary>
        private void OnMatchSOChange(CampMatchSOChangeType changeType)
        {
            DispatchChangeSignal(changeType.ToCampaignMatchType());
        }
        #endregion
        
        #region Logic
        public int GetNumberOfUnlockedStars()
        {
            if (_matchSO != null)
                return this._matchSO.Stars;
            return 0;
        }

        public int GetNumberOfUnlockedStarsAtCurrentDifficulty()
        {
            return GetNumberOfUnlockedStarsAtDifficulty(GlobalData.CampaignGlobalData.CurrentDifficulty);
        }

        public int GetNumberOfUnlockedStarsAtDifficulty(int difficulty = 0)
        {
            // Each difficulty owns a band of three stars in the total. With Stars 7, difficulty 0
            // gives 3, difficulty 1 gives 7-3=4 clamped to 3, difficulty 2 gives 7-6=1, and
            // difficulty 3 gives -2 clamped to 0.
            if (_matchSO != null)
                return Mathf.Clamp(this._matchSO.Stars - (difficulty * 3), 0, 3);
            return 0;
        }

        /// <summary>
        /// Writes go through the SO setter, so a changed value raises its Stars event; with no SO
        /// the value is dropped.
        /// </summary>
        public void SetNumberOfUnlockedStars(int value)
        {
            if (_matchSO != null)
                this._matchSO.Stars = value;
        }

        public void LinkMatchRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            // The handler is attached before linking, so an unlock raised while linking is already
            // handled.
            MatchRequirement.OnUnlockEvent += OnRequirementsChange;
            MatchRequirement.LinkToSourceObject(aCampaignsManager);
        }

        public void LinkCampaignRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            SeasonRequirement.OnUnlockEvent += OnRequirementsChange;
            SeasonRequirement.LinkToSourceObject(aCampaignsManager);
        }

        public void LinkGlobalRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            // Crowns are followed through OnReqChangedEvent rather than an unlock event, so every
            // crown change rechecks the unlock.
            CrownsRequirement.OnReqChangedEvent += OnRequirementsChange;
            TotalStarRequirement.OnUnlockEvent += OnRequirementsChange;
            CrownsRequirement.LinkToSourceObject(aCampaignsManager);
            TotalStarRequirement.LinkToSourceObject(aCampaignsManager);
        }

        public void LinkDifficultyRequirementObjects()
        {
            // No source object is linked here; the requirement is optional and skipped when
            // absent.
            if (DifficultyCompletionReq != null)
            {
                DifficultyCompletionReq.OnProgressEvent += OnRequirementsChange;
                DifficultyCompletionReq.OnUnlockEvent += OnRequirementsChange;
            }
        }

        private void OnRequirementsChange()
        {
            if (_matchSO != null)
            {
                //Several possibilities of not unlocked
                if (!MatchRequirement.Enabled && !SeasonRequirement.Enabled && !CrownsRequirement.Enabled && !TotalStarRequirement.Enabled && (DifficultyCompletionReq == null || !DifficultyCompletionReq.Enabled))
                    return;

                // Starts unlocked, and each enabled requirement not yet met turns it off, making
                // the result an AND of the enabled ones.
                bool unlock = true;

                if (MatchRequirement.Enabled && !MatchRequirement.Unlocked)
                    unlock = false;
                if (SeasonRequirement.Enabled && !SeasonRequirement.Unlocked)
                    unlock = false;
                if (CrownsRequirement.Enabled && !CrownsRequirement.Unlocked)
                    unlock = false;
                if (TotalStarRequirement.Enabled && !TotalStarRequirement.Unlocked)
                    unlock = false;
                if (DifficultyCompletionReq != null && DifficultyCompletionReq.Enabled && !DifficultyCompletionReq.Unlocked)
                    unlock = false;
                // When no requirement is enabled at all, this keeps the match locked.
                if (!MatchRequirement.Enabled && !SeasonRequirement.Enabled && !CrownsRequirement.Enabled && !TotalStarRequirement.Enabled && (DifficultyCompletionReq == null || !DifficultyCompletionReq.Enabled))
                    unlock = false;
                // The SO setter raises its Unlock event only when the value actually flips.
                _matchSO.Unlocked = unlock;
            }
        }
        #endregion
    }
}

/*
 * Drives the town screen: it keeps eight building views in step with the town's building data,
 * switches a build mode on and off, and offers a rewarded video that grants doubled building
 * rewards. Listeners are added in OnEnable and removed in OnDisable. Timer state changes and both
 * build-mode buttons lead to SetBuildingStates, which pushes the star total, the build-mode flag
 * and AfterUpgrade into every BuildingController. The double-reward button is shown or hidden by
 * asking the daily reward timer whether any building is ready to claim. It is rechecked when a
 * building resets or becomes claimable, and again when build mode ends. A completed video with
 * this screen's ID calls ClaimReward(2) on each assigned building above level 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Data;
using Assets.Scripts.Core.Dough;
using SoccerFootball.Timers;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Timer;
using strange.extensions.signal.impl;
using Assets.Scripts.Core;
using Assets.Scripts.Timers;
using Assets.Scripts.Mobile;
using Assets.Scripts.Graphic.Rewards;

namespace Assets.Scripts.Screens.StadiumScreen
{
    public class StadiumController : PuppetBaseScreenController
    {
        /// <summary>
        /// Timer ID that Start hands to StadiumTimer. Because the field is static, every
        /// StadiumController shares it and other code can read it without an instance.
        /// </summary>
        public static string StadiumTimerID = "buildingTimer"; 
        [Space(10)]
        public BuildingController StadiumBuilding;
        public BuildingController HospitalBuilding;
        public BuildingController MarketplaceBuilding;
        public BuildingController AcademyBuilding;
        public BuildingController FactoryBuilding;
        public BuildingController HotelBuilding;
        public BuildingController BrickyardBuilding;
        public BuildingController CinemaBuilding;
        [Space(5)]
        public Button BuildModeButton;
        public Button ExitBuildModeButton;
        public Button ClaimRewardButton;
        public GameObject ClaimRewardHint;
        public Button DoubleRewardButton;
        public Button BuildingsInfoButton;
        [Space(5)]
        public TimerController StadiumTimer;
        public DailyRewardDisplay DailyRewardDisplay;
        public GameObject DailyRewardGO;

        /// <summary>
        /// Setting true dispatches OnDoneButtonClickedSignal, while setting false dispatches
        /// nothing. SetBuildingStates passes the flag to every building and then clears it, so a
        /// true value affects exactly one refresh pass.
        /// </summary>
        public bool AfterUpgrade
        {
            get { return _afterUpgrade; }
            set
            {
                _afterUpgrade = value;
                if (value)
                    OnDoneButtonClickedSignal.Dispatch();
            }
        }

        private bool _afterUpgrade;

        /// <summary>
        /// Read once in Start and copied into every building on each refresh. Start runs once per
        /// component, so the value read there is kept for the component's lifetime.
        /// </summary>
        private int _starsTotal;

        private bool _buildModeOn;

        private const string DoubleRewardVideoID = "BuildingDoubleRewardVideo";

        /// <summary>
        /// Created on first access. Being static, it is one signal shared by all instances and
        /// subscribers; the two signals below follow the same pattern.
        /// </summary>
        private static Signal _claimButtonClickedSignal;
        public static Signal OnClaimButtonClickedSignal
        {
            get
            {
                if (_claimButtonClickedSignal == null)
                    _claimButtonClickedSignal = new Signal();
                return _claimButtonClickedSignal;
            }
        }

        private static Signal _buildingScreenExitSignal;
        public static Signal OnBuildingScreenExitSignal
        {
            get
            {
                if (_buildingScreenExitSignal == null)
                    _buildingScreenExitSignal = new Signal();
                return _buildingScreenExitSignal;
            }
        }

        private static Signal _doneButtonClickedSignal;
        public static Signal OnDoneButtonClickedSignal
        {
            get
            {
                if (_doneButtonClickedSignal == null)
                    _doneButtonClickedSignal = new Signal();
                return _doneButtonClickedSignal;
            }
        }

        /// <summary>
        /// Unity calls OnEnable before the first Start, so the UpdateDoubleBtn call in OnEnable
        /// sees the field default of _buildModeOn, which is also false. Assigning AfterUpgrade
        /// false here dispatches nothing.
        /// </summary>
        private void Start()
        {
            AfterUpgrade = false;
            _buildModeOn = false;
            _starsTotal = SoccerMatchManager.SoccerCampaignsManager.Instance.GetTotalStarsUnlocked();
            StadiumTimer.SetTimerID(StadiumTimerID);
        }

        /// <summary>
        /// Every listener added here is removed in OnDisable, so re-enabling the screen does not
        /// stack handlers. The double button is re-evaluated each time the screen becomes active.
        /// </summary>
        private void OnEnable()
        {
            RegisterListeners();
            DoubleRewardButton.onClick.AddListener(OnVideoClicked);
            // When MobileManager is absent, no video completion is observed and the doubled reward
            // cannot be granted.
            if (MobileManager.Instance != null)
            {
                MobileManager.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
            }
            UpdateDoubleBtn(BuildingID.Undefined);
        }

        private void OnDisable()
        {
            UnregisterListeners();
            DoubleRewardButton.onClick.RemoveListener(OnVideoClicked);
            if (MobileManager.Instance != null)
            {
                MobileManager.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
            }

        }

        private void RegisterListeners()
        {
            if (BuildModeButton != null)
                BuildModeButton.onClick.AddListener(OnBuildModeButtonClick);
            if (ExitBuildModeButton != null)
                ExitBuildModeButton.onClick.AddListener(OnExitBuildModeButtonClick);
            if (BuildingsInfoButton != null)
                BuildingsInfoButton.onClick.AddListener(OnBuildingsInfoClick);
            StadiumTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            // The daily reward timer may not exist yet, so the building signals are only wired
            // when it does; UpdateDoubleBtn checks it as well.
            if (QUAROVIOTimerManager.StadiumDailyRewardTimerRef) {
                QUAROVIOTimerManager.StadiumDailyRewardTimerRef.OnBuidldingReset.AddListener(UpdateDoubleBtn);
                QUAROVIOTimerManager.StadiumDailyRewardTimerRef.OnBuidldingClaimReady.AddListener(UpdateDoubleBtn);
            }
        }

        private void UnregisterListeners()
        {
            if (BuildModeButton != null)
                BuildModeButton.onClick.RemoveListener(OnBuildModeButtonClick);
            if (ExitBuildModeButton != null)
                ExitBuildModeButton.onClick.RemoveListener(OnExitBuildModeButtonClick);
            if (BuildingsInfoButton != null)
                BuildingsInfoButton.onClick.RemoveListener(OnBuildingsInfoClick);
            StadiumTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            if (QUAROVIOTimerManager.StadiumDailyRewardTimerRef) {
                QUAROVIOTimerManager.StadiumDailyRewardTimerRef.OnBuidldingReset.RemoveListener(UpdateDoubleBtn);
                QUAROVIOTimerManager.StadiumDailyRewardTimerRef.OnBuidldingClaimReady.RemoveListener(UpdateDoubleBtn);
            }
        }

        /// <summary>
        /// If no rewarded video is ready, only the click sound plays. The reward itself arrives
        /// later through OnVideoCompleted.
        /// </summary>
        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (Singleton<MobileManager>.Instance.IsRewardedVideoReady)
            {
                Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(DoubleRewardVideoID);
            }
        }

        /// <summary>
        /// The completion signal is shared by every rewarded video, so only this screen's ID is
        /// honoured. A video closed early (completed false) grants nothing.
        /// </summary>
        private void OnVideoCompleted(string locationID, bool completed)
        {
            if (locationID == DoubleRewardVideoID)
            {
                if (completed)
                    DoubleRewards();
            }
        }

        private void SetDailyRewards(double currencyPortion)
        {
        }

        /// <summary>
        /// Shows the double button outside build mode while at least one building is ready to claim,
        /// whichever building raised the signal.
        /// </summary>
        private void UpdateDoubleBtn(BuildingID build){
            // The building argument is ignored. Active build mode or a missing timer reference
            // both yield false and hide the button.
            var ready = !_buildModeOn && QUAROVIOTimerManager.StadiumDailyRewardTimerRef
                && QUAROVIOTimerManager.StadiumDailyRewardTimerRef.IsSomeBuildingReadyToClaim();
            DoubleRewardButton.gameObject.SetActive(ready);
        }

        /// <summary>
        /// Adds one building's floored share of its daily reward into a running per-currency list.
        /// For example, a reward of 150 with portion 0.5 gives 75, while a reward of 1 with portion
        /// 0.5 floors to 0 and is skipped. If an entry with the same currency ID exists, the share
        /// is added to it; otherwise a new entry is appended. In both cases UpdateClaimBtn receives
        /// only this building's share, not the merged total.
        /// </summary>
        private void SetDailyReward(List<CurrencyAmount> currencies, BuildingController building, double currencyPortion)
        {
            // A building at level 0 is not built and contributes nothing.
            if (building != null && building.CurrentLevel > 0)
            {
                var reward = building.CurrentDailyReward;
                var value = Mathf.FloorToInt((float)(reward.Value * currencyPortion));
                if (value >= 1)
                {
                    for (var i = 0; i < currencies.Count; i++)
                    {
                        var current = currencies[i];
                        if (current.ID == reward.ID)
                        {
                            // The entry is replaced by a new CurrencyAmount rather than changed in
                            // place. Returning straight away keeps at most one entry per currency
                            // ID.
                            currencies[i] = new CurrencyAmount(reward.ID, current.Value + value);
                            building.UpdateClaimBtn(value);
                            return;
                        }
                    }
                    building.UpdateClaimBtn(value);
                    currencies.Add(new CurrencyAmount(reward.ID, value));
                }
            }
        }

        /// <summary>
        /// Refreshes all eight views in a fixed order. AfterUpgrade is cleared only after every
        /// view has received it.
        /// </summary>
        private void SetBuildingStates()
        {
            SetState(StadiumBuilding, TownManager.Instance.StadiumBuilding);
            SetState(HospitalBuilding, TownManager.Instance.HospitalBuilding);
            SetState(MarketplaceBuilding, TownManager.Instance.MarketplaceBuilding);
            SetState(AcademyBuilding, TownManager.Instance.AcademyBuilding);
            SetState(FactoryBuilding, TownManager.Instance.FactoryBuilding);
            SetState(HotelBuilding, TownManager.Instance.HotelBuilding);
            SetState(BrickyardBuilding, TownManager.Instance.BrickyardBuilding);
            SetState(CinemaBuilding, TownManager.Instance.CinemaBuilding);
            if (AfterUpgrade)
                AfterUpgrade = false;
        }

        private void SetState(BuildingController targetBuilding, Building buildingData)
        {
            // StarsTotal is assigned first, so it is already set when SetCurrentState runs.
            targetBuilding.StarsTotal = _starsTotal;
            targetBuilding.SetCurrentState(buildingData, _buildModeOn, AfterUpgrade);
        }

        /// <summary>
        /// Entering build mode hides the daily reward display, the claim button and the double
        /// button. From now on UpdateDoubleBtn also keeps the double button hidden, because
        /// _buildModeOn is true.
        /// </summary>
        private void OnBuildModeButtonClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            _buildModeOn = true;
            BuildModeButton.gameObject.SetActive(false);
            ExitBuildModeButton.gameObject.SetActive(true);
            if (DailyRewardGO != null)
                DailyRewardGO.SetActive(false);
            if (ClaimRewardButton != null)
                ClaimRewardButton.gameObject.SetActive(false);
            if (DoubleRewardButton != null)
                DoubleRewardButton.gameObject.SetActive(false);
            SetBuildingStates();
        }

        /// <summary>
        /// UpdateDoubleBtn runs after _buildModeOn is cleared, so the double button reappears only
        /// if some building is ready to claim.
        /// </summary>
        private void OnExitBuildModeButtonClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            _buildModeOn = false;
            BuildModeButton.gameObject.SetActive(true);
            ExitBuildModeButton.gameObject.SetActive(false);
            UpdateDoubleBtn(BuildingID.Undefined);
            SetBuildingStates();
        }

        private void OnBuildingsInfoClick()
        {
            WindowManager.Instance.OpenWindow(WindowID.BuildingsInfoWindow);
        }

        /// <summary>
        /// ContextMenu adds this method to the component's inspector menu. In code it is called
        /// only from OnVideoCompleted.
        /// </summary>
        [ContextMenu("Double rewards")]
        void DoubleRewards()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (StadiumBuilding != null && StadiumBuilding.CurrentLevel > 0)
                StadiumBuilding.ClaimReward(2);
            if (HospitalBuilding != null && HospitalBuilding.CurrentLevel > 0)
                HospitalBuilding.ClaimReward(2);
            if (MarketplaceBuilding != null && MarketplaceBuilding.CurrentLevel > 0)
                MarketplaceBuilding.ClaimReward(2);
            if (AcademyBuilding != null && AcademyBuilding.CurrentLevel > 0)
                AcademyBuilding.ClaimReward(2);
            if (FactoryBuilding != null && FactoryBuilding.CurrentLevel > 0)
                FactoryBuilding.ClaimReward(2);
            if (HotelBuilding != null && HotelBuilding.CurrentLevel > 0)
                HotelBuilding.ClaimReward(2);
            if (BrickyardBuilding != null && BrickyardBuilding.CurrentLevel > 0)
                BrickyardBuilding.ClaimReward(2);
            if (CinemaBuilding != null && CinemaBuilding.CurrentLevel > 0)
                CinemaBuilding.ClaimReward(2);
        }

        /// <summary>
        /// The new state is ignored; any timer transition redraws every building.
        /// </summary>
        private void OnTimerStateChange(TimerController.TimerState timerState)
        {
            SetBuildingStates();
        }
    }
}

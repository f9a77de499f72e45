using Assets.ExternalAssets.DorlaVia.ChampionshipSystem;
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.ChampionshipScreen
{
    /// <summary>
    /// Tournament screen. It shows one panel for each stage and one bracket view for each round,
    /// and covers start actions with a loading overlay.
    /// </summary>
    public class ChampionshipScreenController : PuppetBaseScreenController
    {
        [Header("Buttons")]
        public Button HomeButton;
        public Button StartChampionshipButton;
        public Button StartMatchButton;

        [Header("Screens")]
        public GameObject ScreenBeforeChampionship;
        public GameObject ScreenSpider;
        public GameObject ScreenAfterChampionship;

        [Header("Spiders")]
        public GameObject SpiderQuarterfinals;
        public GameObject SpiderSemifinals;
        public GameObject SpiderFinals;

        [Header("Other")]
        public GameObject LoadingOverlay;

        private GameObject _currentScreen;
        private GameObject _currentSpider;

        public GameObject CurrentScreen
        {
            get { return _currentScreen; }
            set { SwitchGameobjectActive(ref _currentScreen, value); }
        }

        public GameObject CurrentSpider
        {
            get { return _currentSpider; }
            set { SwitchGameobjectActive(ref _currentSpider, value); }
        }

        private AChampionshipManager Manager { get { return AChampionshipManager.Instance; } }

        private ChampionshipSpider Spider { get { if (Manager != null) return Manager.Spider; return null; } }

        public override void PrepareScreen(params object[] list)
        {
            // Syncs the panels to the current state before showing, because the change signals
            // only report later changes.
            OnStageChanged(Manager.CurrentStage);
            OnRoundChanged(Manager.CurrentRound);
            base.PrepareScreen(list);
        }

        public override void InitializeScreen()
        {
            base.InitializeScreen();
            // Starts with everything hidden, because SwitchGameobjectActive only deactivates the
            // object it tracks.
            ScreenBeforeChampionship.SetActive(false);
            ScreenSpider.SetActive(false);
            ScreenAfterChampionship.SetActive(false);
            SpiderQuarterfinals.SetActive(false);
            SpiderSemifinals.SetActive(false);
            SpiderFinals.SetActive(false);

            Manager.OnRoundChangedSignal.AddListener(OnRoundChanged);
            Manager.OnStageChangedSignal.AddListener(OnStageChanged);
            
            if (HomeButton != null)
            {
                HomeButton.onClick.AddListener(OnHomeClicked);
            }
            if (StartChampionshipButton != null)
            {
                StartChampionshipButton.onClick.AddListener(OnStartChampionshipClicked);
            }
            if(StartMatchButton != null)
            {
                StartMatchButton.onClick.AddListener(OnStartMatchClicked);
            }
        }


        public override void OnScreenClosing()
        {
            // Must mirror InitializeScreen so that repeated opens do not stack listeners.
            Manager.OnRoundChangedSignal.RemoveListener(OnRoundChanged);
            Manager.OnStageChangedSignal.RemoveListener(OnStageChanged);
            if (HomeButton != null)
            {
                HomeButton.onClick.RemoveListener(OnHomeClicked);
            }
            if (StartChampionshipButton != null)
            {
                StartChampionshipButton.onClick.RemoveListener(OnStartChampionshipClicked);
            }
            if (StartMatchButton != null)
            {
                StartMatchButton.onClick.RemoveListener(OnStartMatchClicked);
            }
            base.OnScreenClosing();
        }

        private void OnHomeClicked()
        {
            Game.ScreenMgr.ChangeScreen(ScreenIDs.MULTIPLAYER_SCREEN);
        }

        private void OnStartChampionshipClicked()
        {
            // Subscribes before starting so the start signal is not missed, and removes itself
            // once it fires.
            Manager.OnChampionshipStartedSignal.AddListener(OnChampionshipStarted);
            Manager.StartChampionshipOnceReady();
            // The overlay stays up until OnChampionshipStarted hides it.
            LoadingOverlay.SetActive(true);
        }

        private void OnChampionshipStarted()
        {
            Manager.OnChampionshipStartedSignal.RemoveListener(OnChampionshipStarted);
            LoadingOverlay.SetActive(false);
        }

        private void OnStartMatchClicked()
        {
            Manager.StartMatchOnceReady();
            // Nothing in this class hides the overlay again after a match starts.
            LoadingOverlay.SetActive(true);
        }

        private void OnStageChanged(Stage stage)
        {
            switch (stage)
            {
                case Stage.Before:
                    CurrentScreen = ScreenBeforeChampionship;
                    break;
                case Stage.Spider:
                    CurrentScreen = ScreenSpider;
                    break;
                case Stage.After:
                    CurrentScreen = ScreenAfterChampionship;
                    break;
                // Any unknown stage falls back to the pre-tournament panel.
                default:
                    CurrentScreen = ScreenBeforeChampionship;
                    break;
            }
        }

        private void OnRoundChanged(Round round)
        {
            switch (round)
            {
                case Round.Quarterfinals:
                    CurrentSpider = SpiderQuarterfinals;
                    break;
                case Round.Semifinals:
                    CurrentSpider = SpiderSemifinals;
                    break;
                case Round.Finals:
                    CurrentSpider = SpiderFinals;
                    break;
                // With Round.None or an unknown value, no bracket view is shown.
                default:
                    CurrentSpider = null;
                    break;
            }
        }

        /// <summary>
        /// Keeps exactly one tracked object active by hiding the previous one and showing the new
        /// one. Null is allowed on either side.
        /// </summary>
        private void SwitchGameobjectActive(ref GameObject target, GameObject newValue)
        {
            if (target != null)
            {
                target.SetActive(false);
            }
            target = newValue;
            if (target != null)
            {
                target.SetActive(true);
            }
        }
    }
}

namespace Assets.Scripts.Timers
{
    using Assets.Scripts.Core;
    using Assets.Scripts.Core.Helpers;
    using Assets.Scripts.Core.Timer;
    using Assets.Scripts.Core.Utils;
    using Assets.Scripts.Data;
    using Assets.Scripts.Objects.Chests;
    using Assets.Scripts.Playfab;
    using Assets.Scripts.Playfab.Data;
    using Assets.Scripts.Utils.Analytics;


    using UnityEngine;
    using UnityEngine.UI;

    public class SkullChestTimer : MonoBehaviour
    {
        #region Public Fields

        public static string TimerID = "SkullChest";

        public Color InactiveColor = Color.white;

        [Header("References")]
        public Button InfoButton;
        public GameObject Info;

        public Button OpenButton;

        public Text SkullCountText;
        public GameObject SkullCountDisplay;

        public Text TimerText;
        public GameObject TimerDisplay;

        public ActiveAnimationController ActiveAnimationController;

        public TimerController Timer;

        public int SkullsToUnlock = 25;
        public SkullAddedAnimation SkullAdded;

        public GameObject OpenChestObj;
        public GameObject LoadingChestObj;
        public Image Backgrnd;


        [Header("Chest Setup")]
        public ChestID ChestID;
        public ChestSecondaryID SecondaryID;
        public Image Chest1Image;

        #endregion Public Fields

        #region Private Fields

        private int _skullsGot;

        /// <summary>
        /// Mirrors whether Info is active; reads false and ignores writes when Info is not
        /// assigned.
        /// </summary>
        private bool showedInfo
        {
            get
            {
                if (this.Info == null)
                {
                    return false;
                }
                else
                {
                    return this.Info.activeSelf;
                }
            }
            set
            {
                if (this.Info != null)
                    this.Info.SetActive(value);
            }
        }

        private bool runningAnimation;
        #endregion Private Fields

        #region Private Methods

        private void Awake()
        {
            // Awake runs before OnEnable, so the timer has its ID before UpdateState reads its
            // state.
            this.Timer.TimerID = TimerID;
        }

        private void OnEnable()
        {
            this.UpdateState();
            this.Timer.SignalOnTimerStateChange.AddListener(this.OnTimerChanged);
            this.OpenButton.onClick.AddListener(this.OnOpenClicked);
            PlayfabManager.Instance.OnSkullChestLoaded.AddListener(OnLoaded);
            if(InfoButton)
            {
                InfoButton.onClick.AddListener(OnInfoClick);
            }
        }

        private void OnDisable()
        {
            this.Timer.SignalOnTimerStateChange.RemoveListener(this.OnTimerChanged);
            this.OpenButton.onClick.RemoveListener(this.OnOpenClicked);
            PlayfabManager.Instance.OnSkullChestLoaded.RemoveListener(OnLoaded);
            if (InfoButton)
            {
                InfoButton.onClick.RemoveListener(OnInfoClick);
            }
        }

        private void OnTimerChanged(TimerController.TimerState state) {
            this.UpdateState();
        }

        private void UpdateState() {
            // Clamped so the display never goes past the goal; 30 goals with SkullsToUnlock 25
            // shows "25/25".
            this._skullsGot = Mathf.Min(GlobalData.StatsData.ChestGoals, SkullsToUnlock);
            this.SetSkullCount(this._skullsGot);
            bool timerState = this.Timer.State == TimerController.TimerState.Running;
            if (timerState)
            {
                this.TimerDisplay.SetActive(true);
                this.SkullCountDisplay.SetActive(false);
                // UpdateState runs on every timer state change, so the listener is removed before
                // it is added to keep exactly one subscription.
                this.Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
                this.Timer.SignalOnTimeChange.AddListener(UpdateTime);
            }
            else
            {
                this.TimerDisplay.SetActive(false);
                this.Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            }

            // The chest can only be opened once the goal is reached and no unlock countdown is
            // running.
            bool skullGoal = this._skullsGot >= this.SkullsToUnlock && ! timerState;
            SkullCountDisplay.SetActive(!skullGoal && !timerState);

            this.OpenButton.gameObject.SetActive(skullGoal);

            if (InfoButton)
            {
                
                InfoButton.gameObject.SetActive(!skullGoal);
            }

            if (this.ActiveAnimationController != null)
            {
                this.ActiveAnimationController.IsActive = skullGoal;
            }

            Chest1Image.color = skullGoal ? Color.white : InactiveColor;

        }

        private void OnOpenClicked()
        {
            var chest = SoccerCurrency.SoccerInstance.GetChest(ChestID, SecondaryID);
            // Goals reset before the timer starts, so the UpdateState call below sees 0 skulls and
            // hides the open button.
            GlobalData.StatsData.ChestGoals = 0;
            GlobalData.StatsDS.Save();
            GlobalAnalytics.LogChestInteraction("open", ChestID.Skull.ToString(), false, 0);
            Timer.StartTimer(chest.UnlockSeconds);
            TimerDisplay.SetActive(false);
            OpenChestObj.SetActive(false);
            // The loading state stays until the server reports the chest loaded through OnLoaded.
            LoadingChestObj.SetActive(true);
           
            Backgrnd.gameObject.SetActive(true);
            this.UpdateState();
            TimerDisplay.SetActive(false);
            PlayfabManager.Instance.AddChestToPlayer(ChestSlotID.SkullSlot, ChestID.Skull);
        }

        private void OnInfoClick()
        {
            if(Info)
            {
                showedInfo = !showedInfo;
                Info.gameObject.SetActive(showedInfo);
            }
        }

        public void UpdateTime(double remainingTime) {
            this.TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }

        #endregion Private Methods

        #region Animation

        private void SetSkullCount(int count)
        {
            // While the skull animation plays, updates are skipped; AfterSkullAnimation then
            // writes the latest clamped count.
            if(this.runningAnimation)
            {
                return;
            }

            if (GlobalData.StatsData.ChestGoalsAdded > 0 && SkullAdded)
            {
                // The pending added count is cleared and saved before animating, so the same goals
                // animate only once.
                int removeCount = GlobalData.StatsData.ChestGoalsAdded;
                GlobalData.StatsData.ChestGoalsAdded = 0;
                GlobalData.StatsData.Save();

                // The count before the new goals, e.g. ChestGoals 12 with 3 added gives 9, and 3
                // skulls animate to reach 12.
                int oldCount = GlobalData.StatsData.ChestGoals - removeCount;
                // If the earlier count had already reached the goal, nothing animates and the
                // plain count is shown.
                if(oldCount < this.SkullsToUnlock)
                {
                    this.SkullCountText.text = $"{oldCount.ToString()}/{this.SkullsToUnlock.ToString()}";
                    this.SkullAdded.gameObject.SetActive(true);
                    this.SkullAdded.AddSkull(count - oldCount, AfterSkullAnimation);
                    this.runningAnimation = true;
                    return;
                }
            }
            else
            {
                if (this.SkullAdded)
                    this.SkullAdded.gameObject.SetActive(false);
                this.runningAnimation = false;
            }

            this.SkullCountText.text = $"{count.ToString()}/{this.SkullsToUnlock.ToString()}";
        }

        private void AfterSkullAnimation()
        {
            this.runningAnimation = false;
            this.SkullCountText.text = $"{this._skullsGot.ToString()}/{this.SkullsToUnlock.ToString()}";
        }
        #endregion

        /// <summary>
        /// Called when the server finishes adding the skull chest; clears the loading state and
        /// shows the countdown.
        /// </summary>
        void OnLoaded()
        {
            LoadingChestObj.SetActive(false);
            Backgrnd.gameObject.SetActive(false);
            this.TimerDisplay.SetActive(true);
        }
    }
}

/*
 * The daily rewards calendar. Each day of the daily rewards manager's list is shown by one item:
 * days before the next reward are claimed, the next one is claimable while the manager says so,
 * and later days are not yet available. Tapping an item claims through the manager; the items
 * follow every change of the claimable state, so a claim turns its day into a claimed one. The
 * close button closes the window.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Windows.Extensions;
using UnityEngine.UI;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Windows
{
    public class DailyRewardsWindowController : WindowControllerExtended
    {
        /// <summary>
        /// One item per day, in order; items beyond the list of rewards are hidden.
        /// </summary>
        public DailyRewardItemController[] Days;
        public Button CloseButton;

        private void OnEnable()
        {
            if (CloseButton != null)
                CloseButton.onClick.AddListener(OnCloseClicked);
            if (DailyRewardsMgr != null)
                DailyRewardsMgr.OnClaimStateChangeSignal.AddListener(OnClaimStateChange);
        }

        private void OnDisable()
        {
            if (CloseButton != null)
                CloseButton.onClick.RemoveListener(OnCloseClicked);
            if (DailyRewardsMgr != null)
                DailyRewardsMgr.OnClaimStateChangeSignal.RemoveListener(OnClaimStateChange);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            base.PrepareToOpenWindow(context);
            UpdateDays();
        }

        private void OnClaimStateChange(bool claimable)
        {
            UpdateDays();
        }

        /// <summary>
        /// The next day to claim is the saved reward index within the list, so the calendar starts
        /// again after its last day.
        /// </summary>
        private void UpdateDays()
        {
            var rewards = DailyRewardsMgr.DailyRewards;
            int count = rewards != null ? rewards.Length : 0;
            int nextDay = count > 0 ? GlobalData.ApplicationData.DailyRewardIndex % count : 0;

            for (int i = 0; i < Days.Length; i++)
            {
                var day = Days[i];
                if (day == null)
                    continue;

                day.gameObject.SetActive(i < count);
                if (i >= count)
                    continue;

                var state = DailyRewardItemController.State.Disabled;
                if (i < nextDay)
                {
                    state = DailyRewardItemController.State.Claimed;
                }
                else if (i == nextDay && DailyRewardsMgr.Claimable)
                {
                    state = DailyRewardItemController.State.Claimable;
                }
                day.SetupReward(state, rewards[i], i + 1);
            }
        }

        private void OnCloseClicked()
        {
            CloseWindow();
        }
    }
}

/*
 * Displays one quest row and handles claiming its diamond reward. Initialize chooses a look from
 * progress and claimed state: completed, finished and waiting to be claimed (claim buttons and
 * blinking background), or in progress with done and required counts. A plain claim adds the
 * reward locally and tells PlayfabManager. The inherited video-reward flow does the same with
 * double the reward. The manager's questboard-changed signal then hides the loading overlay and
 * restyles the row whose id matches.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Mobile;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Analytics;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Questboard
{
    public class QuestboardEntryDisplay : VideoRewardButton
    {
        public Localize Title;
        public Localize Description;
        public Text Reward;

        public GameObject RibbonNew;

        public Text Done;
        public Text Required;

        public GameObject FakeButton;
        public Button ClaimButton;
        public GameObject ButtonsCanvas;

        public GameObject Active;
        public GameObject Completed;
        public GameObject InProgress;
        public GameObject BlinkingBg;
        public GameObject Bg;

        public GameObject Loading;
        /// <summary>
        /// _reward, _id and _sum are kept from Initialize for the claim handlers and for
        /// OnQuestboardChange.
        /// </summary>
        private int _reward;
        private string _id;
        private int _sum;

        public void Initialize(string id, int completed, int sum, int reward, bool claimed)
        {
            _reward = reward;
            _id = id;
            _sum = sum;
            // A quest counts as finished once completed reaches sum: 5 of 5 unclaimed shows the
            // claim buttons and blinking background, while 5 of 5 claimed shows only the Completed
            // state.
            if (completed >= sum)
            {
                if (claimed)
                {
                    Completed.SetActive(true);

                    BlinkingBg.SetActive(false);
                    ButtonsCanvas.SetActive(false);
                }
                else
                {
                    Completed.SetActive(false);

                    BlinkingBg.SetActive(true);
                    ButtonsCanvas.SetActive(true);
                }
                InProgress.SetActive(false);
            }
            else if (claimed)
            {
                // Claimed but below the threshold is shown the same way as finished and claimed.
                Completed.SetActive(true);
                InProgress.SetActive(false);

                BlinkingBg.SetActive(false);
                ButtonsCanvas.SetActive(false);
            }
            else
            {
                // Unfinished, unclaimed quests show progress counts; with no progress at all, e.g.
                // 0 of 3, the New ribbon is shown as well.
                if (completed == 0)
                {
                    RibbonNew.SetActive(true);
                }
                ButtonsCanvas.SetActive(false);

                Bg.SetActive(true);
                Completed.SetActive(false);
                Active.SetActive(true);
                InProgress.SetActive(true);

                Done.text = completed.ToString();
                Required.text = sum.ToString();
            }

            Reward.text = reward.ToString();
            // Both localization terms come from the quest id: Description uses the bare id and
            // Title uses the id with the Desc suffix.
            Description.Term = "Quests/" + id;
            Title.Term = "Quests/" + id + "Desc";
        }

        /// <summary>
        /// Base setup runs first, then the claim button and questboard-changed listeners are added;
        /// OnDisable removes the same ones.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (ClaimButton != null) ClaimButton.onClick.AddListener(OnClaimClicked);
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardChanged.AddListener(OnQuestboardChange);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (ClaimButton != null) ClaimButton.onClick.RemoveListener(OnClaimClicked);
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardChanged.RemoveListener(OnQuestboardChange);
            }
        }

        /// <summary>
        /// The loading overlay is shown whatever the base class returns, but the click is only
        /// logged when it reports success, with double the reward as the amount.
        /// </summary>
        protected override bool OnVideoClicked()
        {
            bool success = base.OnVideoClicked();
            Loading.SetActive(true);
            if (success)
            {
                GlobalAnalytics.LogVideoAdClicked(Assets.Scripts.Utils.Analytics.VideoAdWatchContext.DailyQuestDouble,1, 1, CurrencyUtils.IDToSaveID(CurrencyID.Diamonds),_reward * 2);
            }

            return success;
        }

        /// <summary>
        /// Inherited reward hook: grants twice the reward, e.g. 20 diamonds for a 10-diamond quest,
        /// saves the currency, then claims with the flag set to true.
        /// </summary>
        protected override void OnRewarded()
        {
            GlobalAnalytics.LogVideoAdWatch(Assets.Scripts.Utils.Analytics.VideoAdWatchContext.DailyQuestDouble, 1, 1, CurrencyUtils.IDToSaveID(CurrencyID.Diamonds), _reward*2);
            GlobalAnalytics.LogQuestClick(_id, true);
            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, _reward * 2);
            Currency.Instance.Save();
            Singleton<PlayfabManager>.Instance.ClaimQuest(_id, _reward, true);
        }

        /// <summary>
        /// Plain claim: shows the loading overlay, adds the base reward locally and saves before
        /// asking PlayfabManager to claim with the flag set to false.
        /// </summary>
        void OnClaimClicked()
        {
            Loading.SetActive(true);
            GlobalAnalytics.LogQuestClick(_id, false);
            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, _reward);
            Currency.Instance.Save();
            Singleton<PlayfabManager>.Instance.ClaimQuest(_id, _reward, false);
        }

        /// <summary>
        /// Every entry hides its loading overlay on any change, but only the entry whose id matches
        /// is restyled: true resets it to in progress at 0 of _sum, and false marks it completed
        /// with the buttons hidden.
        /// </summary>
        void OnQuestboardChange(bool param, string id)
        {
            Loading.SetActive(false);
            if (id == _id)
            {
                if (param)
                {
                    Completed.SetActive(false);
                    InProgress.SetActive(true);

                    ButtonsCanvas.SetActive(false);
                    BlinkingBg.SetActive(false);
                    Bg.SetActive(true);

                    Done.text = "0";
                    Required.text = _sum.ToString();
                }
                else
                {
                    Completed.SetActive(true);
                    InProgress.SetActive(false);

                    ButtonsCanvas.SetActive(false);
                    BlinkingBg.SetActive(false);
                    Bg.SetActive(true);

                }
            }
        }
    }
}

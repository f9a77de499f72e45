/*
 * Shows one quest row: progress, a completed state with a claim button, or a claimed state. It
 * pays the quest's gem reward either normally or doubled after a rewarded video. A claim adds the
 * gems locally at once, asks the PlayFab manager to claim the quest, and shows a loading marker
 * until the manager's questboard-changed signal arrives. The claim button and that signal are
 * hooked only while the view is shown. The video path comes from the overridden VideoRewardButton
 * hooks.
 */
using I2.Loc;
using Assets.Scripts.Core.Dough.View;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using Assets.Scripts.Mobile;
using Assets.Scripts.Utils.Firebase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.Dough;

namespace Assets.Scripts.Windows.Questboard
{
    public class QuestboardEntryDisplay : VideoRewardButton
    {
        public Localize Title;
        public Localize Description;
        public TextMeshProUGUI Reward;


        public TextMeshProUGUI Done;
        public TextMeshProUGUI Required;
        public Button ClaimButton;

        public GameObject ButtonsCanvas;
        public GameObject Active;
        public GameObject Completed;
        public GameObject InProgress;
        public GameObject Claimed;
        public GameObject Bg;

        public GameObject Loading;

        /// <summary>
        /// _reward is the base gem amount, _sum the threshold to reach and _completed the current
        /// progress; the show methods and claim paths read them later.
        /// </summary>
        private int _reward;
        private string _id;
        private int _sum;
        private int _completed;

        /// <summary>
        /// The claimed flag wins whenever it is set. Otherwise completed &gt;= sum shows Completed
        /// and lower progress shows InProgress. For example, completed 5 with sum 5 and claimed
        /// false shows Completed, while completed 3 with sum 5 shows 3 and 5 in the progress texts.
        /// </summary>
        public void Initialize(string id, int completed, int sum, int reward, bool claimed)
        {
            _reward = reward;
            _id = id;
            _sum = sum;
            _completed = completed;

            // if thereshold is completed 
            if (completed >= sum)
            {
                if (claimed)
                {
                    ShowClaimed();
                }
                else
                {
                    ShowCompleted();
                }

                // ShowCompleted doesn't touch InProgress, so InProgress is hidden here instead.
                InProgress.SetActive(false);
            }
            // if not than either show in progress or claimed really 
            // in theory should never happend that auto claimed is true and 
            // completed is less than sum but in case of test changes well...
            else
            {
                if (claimed)
                {
                    ShowClaimed();
                }
                else
                {
                    ShowInProgress();
                }
            }
            // Shows only the base reward with a plus sign, so 50 becomes +50; the doubled video
            // amount isn't displayed.
            Reward.text = "+" + reward.ToString();

            // Description gets the bare quest term and Title gets the term with Desc appended. For
            // example, id win10 gives Quests/win10 and Quests/win10Desc.
            Description.Term = "Quests/" + id;
            Title.Term = "Quests/" + id + "Desc";
        }

        /// <summary>
        /// The ContextMenu attributes let each state be previewed from the Inspector.
        /// </summary>
        [ContextMenu("ShowInProgress")]
        private void ShowInProgress()
        {
            Bg.SetActive(true);
            Active.SetActive(true);
            Completed.SetActive(false);
            Claimed.SetActive(false);
            InProgress.SetActive(true);
            // The progress texts are refreshed only in this state.
            Done.text = _completed.ToString();
            Required.text = _sum.ToString();
        }
        [ContextMenu("ShowClaimed")]
        private void ShowClaimed()
        {
            Bg.SetActive(true);
            Completed.SetActive(false);
            InProgress.SetActive(false);
            Active.SetActive(false);
            Claimed.SetActive(true);
        }
        [ContextMenu("ShowCompleted")]
        private void ShowCompleted()
        {
            // Leaves Bg and InProgress as they are.
            Completed.SetActive(true);
            Active.SetActive(false);
            Claimed.SetActive(false);
        }

        protected internal override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);

            // Listeners are added on show and removed on hide. A show without a matching hide
            // would add the claim handler twice.
            if (ClaimButton != null)
            {
                ClaimButton.onClick.AddListener(OnClaimClicked);
            }

            // Skips the subscription when the manager instance is missing or destroyed.
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardChanged.AddListener(OnQuestboardChange);
            }

        }

        protected internal override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);

            if (ClaimButton != null)
            {
                ClaimButton.onClick.RemoveListener(OnClaimClicked);
            }
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardChanged.RemoveListener(OnQuestboardChange);
            }
        }

        /// <summary>
        /// Loading is shown even when the base reports the click wasn't processed; only a processed
        /// click is logged.
        /// </summary>
        protected override bool OnVideoClicked()
        {
            bool processed = base.OnVideoClicked();
            Loading.SetActive(true);
            if (processed)
            {
                FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.QuestMoneyDouble);
            }
            return processed;
        }

        protected override void OnRewarded()
        {
            FirebaseManager.LogQuestClick(_id,"video");
            // Adds twice the reward locally, so a reward of 50 adds 100. ClaimQuest still receives
            // the base reward, with true as its last argument where the normal path passes false.
            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, _reward * 2);
            Singleton<PlayfabManager>.Instance.ClaimQuest(_id, _reward, true);
        }
        private void OnClaimClicked()
        {
            // Loading stays visible until OnQuestboardChange runs.
            Loading.SetActive(true);
            FirebaseManager.LogQuestClick(_id,"normal");
            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, _reward);
            Singleton<PlayfabManager>.Instance.ClaimQuest(_id, _reward, false);
        }

        /// <summary>
        /// Hides loading on any quest change, even one for another quest. Only a change with this
        /// quest's id updates the row: true resets progress to 0 and shows the in-progress look,
        /// false shows the claimed look.
        /// </summary>
        private void OnQuestboardChange(bool param, string id)
        {
            Loading.SetActive(false);
            if (id == _id)
            {
                //no error
                if (param)
                {
                    //reset Complete for anim
                    _completed = 0;
                    // Required keeps the old _sum, because Initialize isn't called again.
                    ShowInProgress();
                }
                else
                {
                    ShowClaimed();
                }
            }
        }
    }
}

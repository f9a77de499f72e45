/*
 * Builds the quest list each time the view is shown, from the quest board held by the PlayFab
 * manager. Showing the view rebuilds the list and then hides the loading popup. Every rebuild
 * destroys all current children of this transform and creates the entry prefab again for each
 * quest, so the prefab must carry a QuestboardEntryDisplay.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using I2.Loc;
using Assets.Scripts.Utils.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Questboard
{
    public class QuestboardDisplayController : AViewBehaviour
    {
        public ScrollRect scroll;
        public Color ColorWin;
        public GameObject EntryPrefab;
        public GameObject LoadingPopUp;

        public Button GlobalButton;
        public Showed showedLeaderBoard = Showed.YourPos;

        protected internal override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            OnQuestboardLoaded();
        }

        private void UpdateShowedQuestBoard()
        {
            InitializeFromBoard(Singleton<PlayfabManager>.Instance.Qboard);
        }

        private void OnQuestboardLoaded()
        {
            UpdateShowedQuestBoard();
            LoadingPopUp.SetActive(false);
        }

        private void InitializeFromBoard(PlayfabManager.Questboard questboard)
        {
            // Walks the children from last to first. Unity defers Destroy to the end of the frame,
            // so the old entries still exist while the new ones are added.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            // Each new entry is appended as the last child, so building from the end reverses the
            // order: with three quests, QuestsData[2] becomes the first child and QuestsData[0]
            // the last.
            for (int i = questboard.QuestsData.Length - 1; i >= 0; --i)
            {
                PlayfabManager.Quest data = questboard.QuestsData[i];
                GameObject go = Instantiate(EntryPrefab, transform, false);
                QuestboardEntryDisplay display = go.GetComponent<QuestboardEntryDisplay>();
                // Passes value as the completed count and threshold_value as the target;
                // Initialize uses these two to choose the entry's look.
                display.Initialize(data.id, data.value, data.threshold_value, data.reward, data.claimed);
            }
        }

        public enum Showed : int
        {
            none = 0,
            Global = 1,
            YourPos = 2
        }
    }
}

/*
 * Shows the questboard loaded from PlayFab. Enabling the object requests the board and shows a
 * loading popup. When the manager signals that the board has loaded, the child entries are rebuilt
 * from it and the popup is hidden. Each quest becomes one EntryPrefab instance under this
 * transform, filled in through QuestboardEntryDisplay.Initialize.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Playfab;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Questboard
{
    public class QuestboardDisplayController : MonoBehaviour
    {
        public ScrollRect scroll;
        public enum Showed
        {
            none, Global, YourPos
        }

        public Showed showedLeaderBoard = Showed.YourPos;
        public Color ColorWin;

        public GameObject EntryPrefab;

        public GameObject LoadingPopUp;
        public Button GlobalButton;

        void OnEnable()
        {
            if (Singleton<PlayfabManager>.Instance)
            {
                // Subscribing before GetQuestboard lets a load that signals straight away still
                // reach OnQuestboardLoaded.
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardLoaded.AddListener(OnQuestboardLoaded);

                Singleton<PlayfabManager>.Instance.GetQuestboard();
                LoadingPopUp.SetActive(true);
            }
        }

        void OnDisable()
        {
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardLoaded.RemoveListener(OnQuestboardLoaded);
            }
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

            // Old entries are removed back to front; Destroy takes effect at the end of the frame,
            // so the child indices stay valid during the loop.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            // Quests are added from last to first, so the last quest in QuestsData becomes the
            // first child of the list.
            for (int i = questboard.QuestsData.Length - 1; i >= 0; i--)
            {
                PlayfabManager.Quest quest = questboard.QuestsData[i];
                GameObject entry = Instantiate(EntryPrefab, transform, false);
                QuestboardEntryDisplay display = entry.GetComponent<QuestboardEntryDisplay>();
                display.Initialize(quest.id, quest.value, quest.threshold_value, quest.reward, quest.claimed);
            }
        }
    }
}

/*
 * One row of the clan list: it fills name, badge, member count, crowns, private lock and an
 * optional rank from a ClanSimpleData, and opens that clan's window when its button is clicked.
 * Every UI reference is null-checked, so a prefab may leave any of them unset.
 */
using Assets.Scripts.Data.Multiplayer;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;
using WindowManager = DorlaVia.View.Window.WindowManager;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanLeaderboardEntryDisplay : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI TextClanName;
        public BadgeShow Badge;
        public TMPro.TextMeshProUGUI TextMembersNubmers;
        public TMPro.TextMeshProUGUI TextCrownsNumber;
        public TMPro.TextMeshProUGUI TextPosition;
        public Image BgPosition;
        public GameObject Position;
        public GameObject Locked;
        public Button EntryButton;
        public Sprite[] Medails;

        public ClanSimpleData Data;

        /// <summary>
        /// The listener is added on enable and removed on disable, so a pooled row that is toggled
        /// with SetActive keeps a single click handler.
        /// </summary>
        private void OnEnable()
        {
            if (EntryButton)
                EntryButton.onClick.AddListener(OpenClan);
        }

        private void OnDisable()
        {
            if (EntryButton)
                EntryButton.onClick.RemoveListener(OpenClan);
        }

        public void DisplayData(ClanSimpleData clanData, int position)
        {
            // A null record leaves the row showing its previous data.
            if (clanData == null) return;
            Data = clanData;

            if (TextClanName)
                TextClanName.text = clanData.ClanName;

            if (Badge)
                Badge.SetupFlagFromHash(clanData.ClanFlag);

            // Shown as members over capacity, so 12 of 50 gives "12/50".
            if (TextMembersNubmers)
                TextMembersNubmers.text = clanData.Members + "/" + clanData.ClanMaxMembers;

            UpdatePosition(position);

            if (TextCrownsNumber)
                TextCrownsNumber.text = clanData.Crowns.ToString();

            if (Locked)
                Locked.SetActive(clanData.Private);
        }

        /// <summary>
        /// pos is 1-based, and -1 hides the rank display. A rank that falls within the Medails
        /// array uses that sprite as its background: with three sprites, ranks 1 to 3 show medals
        /// and rank 4 hides the background.
        /// </summary>
        public void UpdatePosition(int pos)
        {
            if (Position)
                Position.SetActive(pos != -1);

            if (pos != -1)
            {
                if (TextPosition)
                    TextPosition.text = pos.ToString();

                if (BgPosition)
                {
                    if (Medails != null && pos - 1 < Medails.Length)
                    {
                        BgPosition.gameObject.SetActive(true);
                        BgPosition.sprite = Medails[pos - 1];
                    }
                    else
                        BgPosition.gameObject.SetActive(false);
                }
            }
        }

        private void OpenClan()
        {
            // Uses the Data stored by the last DisplayData call.
            WindowManager.Instance.OpenWindowOnRoot(WindowID.OtherClan, Data.ClanID, null);
        }
    }
}

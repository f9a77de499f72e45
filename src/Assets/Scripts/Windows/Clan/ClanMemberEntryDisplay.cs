/*
 * Fills one row of the clan member list from a PlayFab player profile and wires the row's buttons.
 * ClanMembersDisplayController creates or reuses the row, sets Parent and then calls SetData,
 * which stores the profile that both click handlers read later. A remove click hands the stored
 * player id back to the parent. A profile click opens the profile window with that player's id,
 * name and country. Listeners are added in OnEnable and removed in OnDisable, so a row that the
 * controller hides and shows again keeps one handler per button.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Assets.Scripts.Utils.I2Utils;
using UnityEngine;
using UnityEngine.UI;

/*
 * Display a member in the leader board
 */

namespace Assets.Scripts.Windows.Clan
{
    public class ClanMemberEntryDisplay : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI TextMemberName;
        public I2.Loc.Localize TextMemberRank;
        public I2TermSelector TermRankLeader; //Temp Selector for Language
        public TMPro.TextMeshProUGUI TextPositionNumber;
        public TMPro.TextMeshProUGUI TextCrownsAmount;
        public TMPro.TextMeshProUGUI TextDonatedAmount;
        public Data.Multiplayer.Clan.FlagDisplayMember FlagDisplay;

        public Button RemoveBtn;
        public Button ProfileBtn;

        /// <summary>
        /// Assigned by ClanMembersDisplayController before every SetData call, so RemoveMemeber
        /// always reaches the controller that built the row.
        /// </summary>
        public ClanMembersDisplayController Parent;
        /// <summary>
        /// Profile from the last SetData call; both click handlers read it, so SetData must run
        /// before the row's buttons can work.
        /// </summary>
        PlayerProfileModel _player;

        #region Callbacks
        private void OnEnable()
        {
            if (RemoveBtn)
            {
                RemoveBtn.onClick.AddListener(RemoveMemeber);
            }

            if (ProfileBtn)
            {
                ProfileBtn.onClick.AddListener(ShowProfile);
            }
        }

        private void OnDisable()
        {
            if (RemoveBtn)
            {
                RemoveBtn.onClick.RemoveListener(RemoveMemeber);
            }

            if (ProfileBtn)
            {
                ProfileBtn.onClick.RemoveListener(ShowProfile);
            }
        }
        #endregion

        /// <summary>
        /// position is the 1-based rank computed by the controller. ShowControl defaults to false,
        /// which keeps the remove button hidden unless the caller asks for it.
        /// </summary>
        public void SetData(PlayerProfileModel player, int position, bool IsLeader, bool ShowControl = false)
        {
            _player = player;

            if (TextMemberName)
            {
                TextMemberName.text = player.DisplayName;
            }

            if (TextPositionNumber)
            {
                TextPositionNumber.text = position.ToString();
            }

            // The flag is only set when the profile has at least one location, so a reused row
            // keeps its earlier flag otherwise.
            if (FlagDisplay && player.Locations.Count >= 1)
            {
                FlagDisplay.SetFlag(player.Locations[0].CountryCode.ToString());
            }

            // Statistics are matched by name: "MPPoints" fills the crowns text and "ClanDonated"
            // fills the donated text. A missing statistic leaves the text as it was.
            foreach(var st in player.Statistics)
            {
                if (st.Name =="MPPoints" && TextCrownsAmount)
                {
                    TextCrownsAmount.text = st.Value.ToString();
                }

                if (st.Name == "ClanDonated" && TextDonatedAmount)
                {
                    TextDonatedAmount.text = st.Value.ToString();
                }
            }

            // The leader label is toggled only when TermRankLeader is assigned, even though the
            // object shown or hidden is TextMemberRank.
            if (TermRankLeader != null)
            {
                TextMemberRank.gameObject.SetActive(IsLeader);
            }

            if (RemoveBtn)
            {
                RemoveBtn.gameObject.SetActive(ShowControl);
            }


        }

        /// <summary>
        /// The parent dispatches this id on its removal signal and then clears its rows.
        /// </summary>
        public void RemoveMemeber()
        {
            Parent.RemoveClanMember(_player.PlayerId);
        }

        /// <summary>
        /// The profile window receives string pairs: the player id, the display name, the first
        /// location's country code (empty when there is none), and the fixed ShowType value "ShowFromClan".
        /// </summary>
        public void ShowProfile()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("ID", _player.PlayerId);
            values.Add("Name", _player.DisplayName);
            values.Add("Country", _player.Locations.Count >= 1 ? _player.Locations[0].CountryCode.ToString() : string.Empty);
            values.Add("ShowType", "ShowFromClan");

            WindowManager.Instance.OpenWindowOnRoot(WindowID.PlayerProfile, values);

        }
    }
}

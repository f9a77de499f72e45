/*
 * Builds the clan member list from ClanData.MembersInfo, reusing row objects from earlier calls,
 * and checks that the members' summed crowns match the clan's stored total. For each member it
 * works out a 1-based rank, whether the member is the owner, and whether the viewing player may
 * remove them. Removal clicks come back from rows into RemoveClanMember, which dispatches the
 * player id on SignalRemoveClan to its subscribers. It then empties the row list, so the next
 * DisplayMembers call instantiates fresh rows.
 */
using PlayFab.ClientModels;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using UnityEngine;

/*
 * Displays clan players and handles basic controls
 */

namespace Assets.Scripts.Windows.Clan
{
    public class ClanMembersDisplayController : MonoBehaviour
    {
        public GameObject MemberEntryPrefab;

        /// <summary>
        /// Running total of members' "MPPoints", reset at the start of DisplayMembers and increased
        /// by DisplayMember.
        /// </summary>
        public int MembersSums;

        /// <summary>
        /// Subscribers receive the PlayFab id of the member to remove.
        /// </summary>
        Signal<string> _signalRemoveClan = new Signal<string>();
        public Signal<string> SignalRemoveClan
        {
            get { return _signalRemoveClan; }
        }

        /// <summary>
        /// Row pool indexed by member position; row i shows MembersInfo[i].
        /// </summary>
        List<ClanMemberEntryDisplay> Entries = new List<ClanMemberEntryDisplay>();

        #region Display Method
        /// <summary>
        /// Displays clan members 
        /// </summary>
        public void DisplayMembers(ClanData clan)
        {
            // The total is reset so it reflects only this call.
            MembersSums = 0;

            // i is declared outside the loop so the hiding loop continues from the first unused
            // row. For example, 5 members and 8 pooled rows hides rows 5 to 7.
            int i = 0;
            for (; i < clan.MembersInfo.Count; i++)
            {
                PlayerProfileModel player = clan.MembersInfo[i];

                ClanMemberEntryDisplay entry;

                if (Entries.Count > i)
                {
                    entry = Entries[i];
                    entry.gameObject.SetActive(true);
                }
                else
                {
                    GameObject prefab = Instantiate(MemberEntryPrefab, transform);
                    entry = prefab.GetComponent<ClanMemberEntryDisplay>();
  
                    Entries.Add(entry);
                }

                DisplayMember(entry, clan, player); 
            }

            for (; i < Entries.Count; i++)
            {
                Entries[i].gameObject.SetActive(false);
            }


            // A gap of more than 1000 crowns is logged, and the computed sum is sent with the
            // owner id to FixClanStatistics. For example, a sum of 12500 against 11000 (gap 1500)
            // triggers it, while 11800 (gap 800) does not.
            if (Mathf.Abs(MembersSums - clan.ClanCrowns) > 1000)
            {
                Debug.LogError($"Clan Error. In clan {clan.ClanName} have {clan.ClanCrowns} but sum  is {MembersSums}");

                ClanPlayFab.Instance.FixClanStatistics(clan.Owner, MembersSums);
            }
        }

        public void HideDisplays()
        {
            if (Entries == null)
            {
                return;
            }

            for (int i = 0; i < Entries.Count; i++)
            {
                Entries[i].gameObject.SetActive(false);;
            }
        }

        private void DisplayMember(ClanMemberEntryDisplay entryDisplay, ClanData clan, PlayerProfileModel member)
        {
            // The remove control appears only when the viewer owns the clan and the row is someone
            // else, so the owner never gets a remove button on their own row.
            bool ShowControl = (clan.Owner == PlayfabManager.Instance.PlayfabId)
                                && (member.PlayerId != PlayfabManager.Instance.PlayfabId);

            bool IsLeader = (clan.Owner == member.PlayerId);      

            if (entryDisplay)
            {
                entryDisplay.Parent = this;
                // Rank is IndexOf + 1, so the first listed member shows 1.
                entryDisplay.SetData(member, clan.MembersInfo.IndexOf(member) + 1, IsLeader, ShowControl);

                // Crowns are only counted for rows that exist, and a member without the crowns
                // statistic adds nothing.
                MembersSums += member.Statistics.Find(x => x.Name == "MPPoints")?.Value ?? 0;
            }
        }


        #endregion

        #region Remove methods

        /// <summary>
        /// The id is dispatched before the rows are cleared, so subscribers act on it while this
        /// list is still intact.
        /// </summary>
        public void RemoveClanMember(string ID)
        {
            _signalRemoveClan.Dispatch(ID);

            //Delete listeners and loaded displays
            foreach (var e in Entries)
            {
                Destroy(e.gameObject);
            }

            Entries.Clear();
        }

        #endregion
    }
}

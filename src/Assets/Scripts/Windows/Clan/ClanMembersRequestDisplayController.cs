/*
 * Shows pending clan join applications one page at a time, starting from a given index and taking
 * ShowApllications entries, and loads any missing PlayFab profiles first. DisplayRequests stores
 * the clan and calls CheckLoadedUsers, which collects the page's player ids that are not yet in
 * the _loadedUsers cache. It requests those profiles with name, location and statistics, shows a
 * loading popup, and counts replies in LoadedUser until DisplayUsers can build the rows. Request
 * rows report back through RemoveApplications, AcceptApplications and ShowError, which change the
 * shared ClanData or show a localized error.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.I2Utils;
using DorlaVia.Server.Playfab;
using PlayFab.EntityModels;
using UnityEngine;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanMembersRequestDisplayController : MonoBehaviour
    {
        public GameObject RequestEntryPrefab;
        public GameObject LoadingPopUp;
        /// <summary>
        /// Page size; the default of 6 shows applications startIndex through startIndex + 5.
        /// </summary>
        public int ShowApllications = 6;

        public I2.Loc.Localize ErrorText;

        #region Private Data
        ClanData _clan;

        List<ClanMemberRequestEntryDisplay> Entries = new List<ClanMemberRequestEntryDisplay>();
        /// <summary>
        /// First application index of the current page; DisplayUsers reads it after the
        /// asynchronous load finishes.
        /// </summary>
        private int _showStartIndex;

        /// <summary>
        /// Profile cache across calls, searched by PlayerId; the shown code only adds to it.
        /// </summary>
        List<PlayerProfileModel> _loadedUsers = new List<PlayerProfileModel>();
        PlayerProfileViewConstraints _profileConstraints = new PlayerProfileViewConstraints
        {
            ShowDisplayName = true,
            ShowLocations = true,
            ShowStatistics = true
        };
        /// <summary>
        /// Number of profile replies still expected before the page is drawn.
        /// </summary>
        private int _numToLoad;
        #endregion

        #region External Methods

        public void DisplayRequests(ClanData clan)
        {
            _clan = clan;

            CheckLoadedUsers();
        }
        #endregion

        #region Loading Users
        public void CheckLoadedUsers(int startIndex = 0)
        {

            // With no application list, nothing is loaded or shown and the popup stays as it is.
            if (_clan.Applications == null)
            {
                return;
            }

            List<string> toLoadPlayers = new List<string>();
            _showStartIndex = startIndex;

            // The end of the page is clamped to the list length. For example, start 6, size 6 and
            // 9 applications visits indexes 6 to 8.
            for (int i = _showStartIndex; i < Mathf.Min(_showStartIndex + ShowApllications, _clan.Applications.Count); i++)
            {
                // The player id is taken from the application entity's lineage.
                string id = ClanData.GetPlayfabIDFromLineage(_clan.Applications[i].Entity);

                if (_loadedUsers.FindIndex(x => x.PlayerId == id) == -1)
                {
                    toLoadPlayers.Add(id);
                }
            }


            if (toLoadPlayers.Count > 0)
            {
                // LoadedUser runs once per requested profile; _numToLoad holds how many replies to
                // wait for.
                ClanPlayFab.Instance.GetUsersProfiles(toLoadPlayers.ToArray(), _profileConstraints, LoadedUser, 1.4f);

                _numToLoad = toLoadPlayers.Count;

                if (LoadingPopUp)
                {
                    LoadingPopUp.SetActive(true);
                }
            }
            else
            {
                // If every profile is already cached, the rows are built at once without the
                // popup.
                DisplayUsers();
            }
        }

        private void DisplayUsers()
        {
            if (LoadingPopUp)
            {
                LoadingPopUp.SetActive(false);
            }

            // Each call instantiates new rows for the page; earlier rows are neither reused nor
            // removed here.
            for (int i = _showStartIndex; i < Mathf.Min(_showStartIndex + ShowApllications, _clan.Applications.Count); i++)
            {
                GameObject prefab = Instantiate(RequestEntryPrefab, transform);
                ClanMemberRequestEntryDisplay entry = prefab.GetComponent<ClanMemberRequestEntryDisplay>();
                if (entry)
                {
                    string id = ClanData.GetPlayfabIDFromLineage(_clan.Applications[i].Entity);

                    // The profile is looked up in the cache by the same lineage id that was used
                    // to request it.
                    PlayerProfileModel user = _loadedUsers.Find(x => x.PlayerId == id);

                    entry.SetData(user, _clan.Applications[i], this);
                }
            }
        }

        /// <summary>
        /// Each reply is cached and counted; the page is drawn once, when the count reaches zero.
        /// </summary>
        private void LoadedUser(GetPlayerProfileResult result)
        {
            _loadedUsers.Add(result.PlayerProfile);
            _numToLoad--;

            if (_numToLoad <= 0)
            {
                DisplayUsers();
            }
        }

        internal void RemoveApplications(GroupApplication application)
        {
            _clan.Applications.Remove(application);
        }

        /// <summary>
        /// Only codes 102 and 107 set a term; other codes show the text with whatever term it
        /// already holds. HideError is scheduled by name after 10 seconds, so renaming that method
        /// breaks the hide.
        /// </summary>
        internal void ShowError(int code)
        {
            if (ErrorText)
            {
                ErrorText.gameObject.SetActive(true);

                switch (code)
                {
                    case ClanErrorCode.UserAlreadyInClan:
                        ErrorText.SetTerm("Error/IsOtherClanMember");
                        break;
                    case ClanErrorCode.ClanFull:
                        ErrorText.SetTerm("Error/ClanIsFull");
                        break;
                    default:
                        break;
                }

                Invoke("HideError", 10);
            }

            
        }

        private void HideError()
        {
            if (ErrorText)
            {
                ErrorText.gameObject.SetActive(false);
            }
        }
        #endregion

        #region On Acceptance
        /// <summary>
        /// The application is removed from the clan data and the clan's Dirty flag is set.
        /// </summary>
        internal void AcceptApplications(GroupApplication application, PlayerProfileModel player)
        {
            RemoveApplications(application);
            _clan.Dirty = true;
        }
        #endregion
    }
}

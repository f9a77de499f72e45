/*
 * A clan as the game knows it: its settings (read from the group's Settings object or a cloud
 * reply), its members and their profiles, the membership applications and invitations, and the
 * player's own card request in it. Loading the settings asks for the member list; when it arrives
 * SignalGottenMembers is dispatched. LoadClanMembersInfo then fetches each member's profile, and
 * SignalOnMembersLoaded tells when all of them are in. A ClanData with an empty ClanID is "no clan".
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Playfab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.Multiplayer
{
    public class ClanData
    {
        /// <summary>
        /// Members per clan level: a clan of up to this many members is level 0, up to twice as
        /// many level 1, and so on.
        /// </summary>
        public const int MembersPerClanLevel = 10;

        private const string MasterAccountLineage = "master_player_account";

        public string ClanID = string.Empty;
        public string ClanName = string.Empty;

        /// <summary>
        /// PlayFab id of the clan's leader.
        /// </summary>
        public string Owner = string.Empty;

        /// <summary>
        /// PlayFab ids of the members.
        /// </summary>
        public List<string> Members = new List<string>();

        /// <summary>
        /// The members' profiles, filled by LoadClanMembersInfo.
        /// </summary>
        public List<PlayerProfileModel> MembersInfo = new List<PlayerProfileModel>();

        public int MaxMembers;

        /// <summary>
        /// The hash of the clan's badge.
        /// </summary>
        public int FlagData;
        public bool IsPrivate;

        /// <summary>
        /// The crowns a player needs to join.
        /// </summary>
        public int CrownLimit;
        public int ClanCrowns;

        /// <summary>
        /// The player's own open card request in this clan, or null.
        /// </summary>
        public ClanCardDonation LocalDonation;

        public List<GroupApplication> Applications;
        public List<GroupInvitation> Invitations;

        /// <summary>
        /// Set when the member list changed here and has to be read again from the server.
        /// </summary>
        public bool Dirty;

        private readonly Dictionary<string, PlayFab.EntityModels.EntityKey> _memberTitleKeys = new Dictionary<string, PlayFab.EntityModels.EntityKey>();
        private readonly Signal _signalGottenMembers = new Signal();
        private readonly Signal _signalOnMembersLoaded = new Signal();

        public bool IsInClan
        {
            get { return !string.IsNullOrEmpty(ClanID); }
        }

        /// <summary>
        /// The clan's level, from its number of members (MembersPerClanLevel each); it picks the
        /// request and donation limits of ClanDefinitionAndData.
        /// </summary>
        public int ClanLevel
        {
            get { return Members == null || Members.Count < 1 ? 0 : (Members.Count - 1) / MembersPerClanLevel; }
        }

        /// <summary>
        /// Dispatched when the member list has been read from the server.
        /// </summary>
        public Signal SignalGottenMembers
        {
            get { return _signalGottenMembers; }
        }

        /// <summary>
        /// Dispatched when every member's profile is in MembersInfo.
        /// </summary>
        public Signal SignalOnMembersLoaded
        {
            get { return _signalOnMembersLoaded; }
        }

        /// <summary>
        /// Reads the settings from the group's objects ("Settings") and asks for the member list.
        /// </summary>
        public void SetUpClanSettings(Dictionary<string, ObjectResult> objects)
        {
            ObjectResult settings;
            if (objects == null || !objects.TryGetValue("Settings", out settings) || settings == null)
            {
                Debug.LogError("[ClanData] The clan has no settings object");
                return;
            }

            var data = settings.DataObject as JsonObject;
            if (data == null)
            {
                string raw = settings.EscapedDataObject ?? (settings.DataObject != null ? settings.DataObject.ToString() : null);
                data = string.IsNullOrEmpty(raw) ? null : JsonWrapper.DeserializeObject<JsonObject>(raw);
            }

            SetupClanSettings(data);
            if (IsInClan && ClanPlayFab.Instance != null)
            {
                ClanPlayFab.Instance.GetGroupsMembers(ClanID, SetUpMembers);
            }
        }

        /// <summary>
        /// Reads the settings as the server keeps them: ClanID, ClanName, ClanMaxMembers, Owner,
        /// ClanFlag, Private, CrownLimit and Crowns; a key that is missing leaves its value.
        /// </summary>
        public void SetupClanSettings(JsonObject settings)
        {
            if (settings == null)
            {
                return;
            }

            object value;
            if (settings.TryGetValue("ClanID", out value) && value != null)
            {
                ClanID = Convert.ToString(value);
            }
            if (settings.TryGetValue("ClanName", out value) && value != null)
            {
                ClanName = Convert.ToString(value);
            }
            if (settings.TryGetValue("ClanMaxMembers", out value))
            {
                MaxMembers = Convert.ToInt32(value);
            }
            if (settings.TryGetValue("Owner", out value) && value != null)
            {
                Owner = Convert.ToString(value);
            }
            if (settings.TryGetValue("ClanFlag", out value))
            {
                FlagData = Convert.ToInt32(value);
            }
            if (settings.TryGetValue("Private", out value))
            {
                IsPrivate = Convert.ToBoolean(value);
            }
            if (settings.TryGetValue("CrownLimit", out value))
            {
                CrownLimit = Convert.ToInt32(value);
            }
            if (settings.TryGetValue("Crowns", out value))
            {
                ClanCrowns = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Takes the member list of the group (every role), keeps the profiles already read of
        /// members still in it, and dispatches SignalGottenMembers.
        /// </summary>
        public void SetUpMembers(ListGroupMembersResponse response)
        {
            Members = new List<string>();
            _memberTitleKeys.Clear();
            if (response != null && response.Members != null)
            {
                foreach (var role in response.Members)
                {
                    if (role.Members == null)
                    {
                        continue;
                    }

                    foreach (var member in role.Members)
                    {
                        string playfabID = GetPlayfabIDFromLineage(member);
                        if (string.IsNullOrEmpty(playfabID) || Members.Contains(playfabID))
                        {
                            continue;
                        }

                        Members.Add(playfabID);
                        _memberTitleKeys[playfabID] = member.Key;
                    }
                }
            }

            if (MembersInfo != null)
            {
                MembersInfo.RemoveAll(profile => profile == null || !Members.Contains(profile.PlayerId));
            }

            Dirty = false;
            SignalGottenMembers.Dispatch();
        }

        /// <summary>
        /// Reads the profile of each member not yet in MembersInfo; SignalOnMembersLoaded is
        /// dispatched when all are in (at once when none is missing).
        /// </summary>
        public void LoadClanMembersInfo()
        {
            if (MembersInfo == null)
            {
                MembersInfo = new List<PlayerProfileModel>();
            }

            var missing = Members.FindAll(id => MembersInfo.FindIndex(profile => profile.PlayerId == id) == -1);
            if (missing.Count == 0 || ClanPlayFab.Instance == null)
            {
                SignalOnMembersLoaded.Dispatch();
                return;
            }

            var constraints = new PlayerProfileViewConstraints
            {
                ShowDisplayName = true,
                ShowLocations = true,
                ShowStatistics = true
            };
            ClanPlayFab.Instance.GetUsersProfiles(missing.ToArray(), constraints, OnMemberProfileLoaded, 0.1f);
        }

        private void OnMemberProfileLoaded(GetPlayerProfileResult result)
        {
            var profile = result.PlayerProfile;
            if (profile == null || !Members.Contains(profile.PlayerId))
            {
                return;
            }

            int index = MembersInfo.FindIndex(p => p.PlayerId == profile.PlayerId);
            if (index == -1)
            {
                MembersInfo.Add(profile);
            }
            else
            {
                MembersInfo[index] = profile;
            }

            if (Members.TrueForAll(id => MembersInfo.FindIndex(p => p.PlayerId == id) != -1))
            {
                SignalOnMembersLoaded.Dispatch();
            }
        }

        public void LoadListInvations(ListGroupInvitationsResponse response)
        {
            LoadListInvations(response != null ? response.Invitations : null);
        }

        public void LoadListInvations(List<GroupInvitation> invitations)
        {
            Invitations = invitations ?? new List<GroupInvitation>();
        }

        public void LoadListApplications(ListGroupApplicationsResponse response)
        {
            LoadListApplications(response != null ? response.Applications : null);
        }

        public void LoadListApplications(List<GroupApplication> applications)
        {
            Applications = applications ?? new List<GroupApplication>();
        }

        /// <summary>
        /// The title account entity of a member (by PlayFab id), or null for one not in the clan.
        /// </summary>
        public PlayFab.EntityModels.EntityKey GetTitleEntityKey(string playfabID)
        {
            PlayFab.EntityModels.EntityKey key;
            return playfabID != null && _memberTitleKeys.TryGetValue(playfabID, out key) ? key : null;
        }

        /// <summary>
        /// The PlayFab id (master account) of an entity, read from its lineage; null when the
        /// lineage does not name one.
        /// </summary>
        public static string GetPlayfabIDFromLineage(EntityWithLineage entity)
        {
            PlayFab.EntityModels.EntityKey master;
            if (entity == null || entity.Lineage == null || !entity.Lineage.TryGetValue(MasterAccountLineage, out master) || master == null)
            {
                return null;
            }

            return master.Id;
        }
    }
}

/*
 * Keeps the local player's clan state in step with PlayFab groups, cloud script and entity files,
 * as a singleton MonoBehaviour that hooks PlayfabManager signals in Awake. Once the entity token
 * is set, it lists the player's group memberships and takes the first group named with the "Clan_"
 * prefix. It then loads that clan through cloud script, and the settings answer fans out into
 * invitation and application lists, the donation object, a chat-file version check and
 * permission-policy repair. Most other public methods only build an ExecuteCloudScriptRequest with
 * the manager's revision and send it; answers go to a caller's callback, to
 * CloudScriptOkResponseTest, or to the public result handlers, which dispatch Signals. Clan chat
 * lives as a group entity file, and its read-append-upload cycle shares the _entityFileJson cache,
 * the _pending* fields and a counting FileLock that gates every file step.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Data;
using Assets.Scripts.Windows.Clan;
using Assets.Scripts.Data.Multiplayer;
using System.Text;
using PlayFab.Internal;
using Log = PlayFab.Internal.Log;
using EntityKey = PlayFab.EntityModels.EntityKey;
using EntityTypes = PlayFab.EntityModels.EntityTypes;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// OnApiError and CloudScriptOkResponseTest, used as callbacks throughout, are inherited from
    /// PlayfabController, because they are passed as this. method groups but not declared here.
    /// </summary>
    public class ClanPlayFab : PlayfabController
    {
        /// <summary>
        /// Set by the first Awake; any later ClanPlayFab removes itself as a component before
        /// registering listeners, so handlers are hooked once.
        /// </summary>
        public static ClanPlayFab Instance;

        /// <summary>
        /// The clan of the local player. It stays null until GetPlayerGroupsResult or
        /// GetOwnClanResult creates it, and it is replaced by a fresh ClanData when membership is
        /// lost or a created clan is parsed. Many methods read Clan.ClanID directly, so they need
        /// it non-null.
        /// </summary>
        public ClanData Clan;

        /// <summary>
        /// Payload is 0 for success, -1 for a plain "Fail" and otherwise the server's FailID code,
        /// as set in CreateClan.
        /// </summary>
        readonly Signal<int> _onTryClanCreated = new Signal<int>();
        /// <summary>
        /// Dispatched only when LoadedObjects finds a donation record for the current clan; a miss
        /// sets LocalDonation to null silently.
        /// </summary>
        readonly Signal _onLoadedDonation = new Signal();
        /// <summary>
        /// Dispatched at the end of every GetPlayerGroupsResult, before the GetClan answer for the
        /// found clan has arrived.
        /// </summary>
        readonly Signal _onClanMemebershipLoaded = new Signal();
        /// <summary>
        /// Payload is 0 when settings were applied, -1 for an error that carries only a message,
        /// and otherwise the server's error code.
        /// </summary>
        readonly Signal<int> _onClanSettingChange = new Signal<int>();
        /// <summary>
        /// AddMemberToClan dispatches this only for failures: a FailID code, or -1 for a plain
        /// "Fail".
        /// </summary>
        readonly Signal<int> _onMemberAddToClan = new Signal<int>();
        readonly Signal _onClanSettingsReloaded = new Signal();

        /// <summary>
        /// Cleared by FixClanPolicy when the clan's chat write policy is missing. It is set back
        /// only when the local player owns the clan and submits the policy.
        /// </summary>
        public bool IsAviableChat = true;

        /// <summary>
        /// Set by FilesVersion when the server's chat file differs in checksum or size from the
        /// copy cached on the device; cleared when the chat file is downloaded.
        /// </summary>
        public bool NewClanMessage;

        public Signal<int> OnTryClanCreated
        {
            get
            {
                return _onTryClanCreated;
            }
        }

        public Signal OnLoadedDonation
        {
            get
            {
                return _onLoadedDonation;
            }
        }

        public Signal OnClanMemebershipLoaded
        {
            get
            {
                return _onClanMemebershipLoaded;
            }
        }

        public Signal<int> OnClanSettingChange
        {
            get
            {
                return _onClanSettingChange;
            }
        }

        public Signal<int> OnMemberAddToClan
        {
            get
            {
                return _onMemberAddToClan;
            }
        }

        public Signal OnClanSettingsReloaded
        {
            get
            {
                return _onClanSettingsReloaded;
            }
        }

        #region Fileing
        /// <summary>
        /// The chat line waiting to be appended and the file it goes into. A non-empty
        /// _pendingFileName marks an append cycle in progress, which DownloadError checks before it
        /// retries. Both are reset after an upload succeeds or its PUT fails.
        /// </summary>
        private string _pendingMessage = string.Empty;
        private string _pendingFileName = string.Empty;
        
        /// <summary>
        /// The metadata the cached copy is believed to match. CheckPendingFiles compares it with
        /// fresh server metadata to detect an edit made by someone else in the meantime.
        /// </summary>
        private GetFileMetadata _pendingFileMetaData;
        /// <summary>
        /// The latest GetFiles answer during an append cycle. Its ProfileVersion guards
        /// version-checked uploads, and UpdateChatFile takes the baseline from it on retries.
        /// </summary>
        private GetFilesResponse _pendingFilesData;

        /// <summary>
        /// Title data keys asked for in the combined login info; LoadData reads the same key back.
        /// </summary>
        private static readonly string[] _titleDataKeys = new string[] {"ClanDefinition"};

        /// <summary>
        /// A single counter shared by every download and upload step. Each async step adds before
        /// its call and removes in its callback, and work starts only when the count is zero.
        /// </summary>
        private FileLock GlobalFileLock = new FileLock();

        /// <summary>
        /// Cache of file name to FileData for the clan group's files. OnGetFileMeta replaces it as
        /// a whole, and the chat paths edit single entries.
        /// </summary>
        private Dictionary<string, FileData> _entityFileJson = new Dictionary<string, FileData>();
        readonly Dictionary<string, string> _tempUpdates = new Dictionary<string, string>();
        /// <summary>
        /// Set by the private UploadFile and read by the later init, abort, PUT and finalize
        /// callbacks, which have no other way to know the file.
        /// </summary>
        public String ActiveUploadFileName;
        public String NewFileName;

        /// <summary>
        /// _onFileLoaded fires when a download step finds the lock free, or after a download error
        /// that is not retried. _onFileUploaded fires after finalize succeeds or the PUT fails.
        /// </summary>
        private Signal _onFileLoaded = new Signal();
        private Signal _onFileUploaded = new Signal();

        public Signal OnFileLoaded
        {
            get
            {
                return _onFileLoaded;
            }
        }

        public Signal OnFileUploaded
        {
            get
            {
                return _onFileUploaded;
            }
        }

        /// <summary>
        /// Reading this goes through FileLock.IsUnlocked, so it can also clear a lock that has gone
        /// stale.
        /// </summary>
        public bool IsUploadingOrDownloading
        {
            get
            {
                return !GlobalFileLock.IsUnlocked;
            }
        }

        /// <summary>
        /// Counting lock with a timeout. Every AddLock and RemoveLock refreshes the timestamp, so
        /// the 30 seconds are counted from the last change. Example: AddLock at Time.time 100 gives
        /// count 1; with no RemoveLock, IsUnlocked at 131 sees 31 &gt; 30, resets the count to 0
        /// and reports unlocked.
        /// </summary>
        private class FileLock
        {
            private int _lock;
            private float timeStapm;
            /// <summary>
            /// Seconds of Time.time after the last change before a held lock is dropped.
            /// </summary>
            float TimeToLock = 30;

            /// <summary>
            /// Labels of each add and remove, kept until Finished sees the lock free or ClearLock
            /// runs.
            /// </summary>
            List<string> _history = new List<string>();

            public bool IsUnlocked
            {
                get
                {
                    // A timed-out lock is reset here as a side effect of the check, so any read of
                    // IsUnlocked can release it.
                    if (Time.time - timeStapm > TimeToLock)
                    {
                        ClearLock();
                    }
                    // Unlocked means the count is exactly zero.
                    return _lock == 0;
                }
            }

            public void AddLock(string Action)
            {
                _lock++;
                _history.Add("Add " + Action);
                timeStapm = Time.time;
            }

            public void RemoveLock(string Action)
            {
                _lock--;
                _history.Add("Remove " + Action);
                timeStapm = Time.time;
            }

            /// <summary>
            /// Callers use this after their own RemoveLock to decide whether all outstanding steps
            /// are done, for example before dispatching OnFileLoaded. History is dropped only when
            /// the lock is free.
            /// </summary>
            public bool Finished()
            {
                if (IsUnlocked)
                {
                    _history.Clear();
                }
                return IsUnlocked;
            }

            public void PrintHistory()
            {
                for (int i = 0; i < _history.Count; i++)
                {
                }
            }

            /// <summary>
            /// Resets the count to zero whatever it was; used by the timeout and by FinalizeError
            /// on FileNotFound.
            /// </summary>
            public void ClearLock()
            {
                _history.Clear();
                _lock = 0;
            }
        }
        #endregion

        #region Delegation
        void Awake()
        {
            // The duplicate check runs before any AddListener, so a second instance never
            // registers a second set of handlers.
            if (Instance != null)
            {
                Destroy(this);
                return;
            }
            Instance = this;
            // FillCombinedData sets which title keys the login request fetches, LoadClan runs once
            // Entity API calls can be made, and LoadData parses the fetched title data.
            Singleton<PlayfabManager>.Instance.SignalGetCombinedData.AddListener(FillCombinedData);
            Singleton<PlayfabManager>.Instance.SignalOnEntityTokenSet.AddListener(LoadClan);
            Singleton<PlayfabManager>.Instance.SignalTitleDataParseFinished.AddListener(LoadData);
            Singleton<PlayfabManager>.Instance.SignalParsePeriodData.AddListener(ParsePeriodData);
            Singleton<PlayfabManager>.Instance.SignalOnMatchResultReturn.AddListener(MatchResult);
        }

        /// <summary>
        /// Works out how much each clan's points change after a multiplayer match, but only when
        /// the result carries MPPoints. Won, OrigOwnPts and WinnerP are then read without checks,
        /// while LoserP defaults to 0.
        /// </summary>
        private void MatchResult(JsonObject matchResult)
        {
            if (matchResult.ContainsKey("MPPoints"))
            {
                bool IsWin = Convert.ToBoolean(matchResult["Won"]);
                int MPPoints = Convert.ToInt32(matchResult["MPPoints"]);
                int ownLastPoints = Convert.ToInt32(matchResult["OrigOwnPts"]);
                int WinnerP = Convert.ToInt32(matchResult["WinnerP"]);
                int LooserP = 0;
                if (matchResult.ContainsKey("LoserP"))
                {
                    LooserP = Convert.ToInt32(matchResult["LoserP"]);
                }
                int enemyPointOffs = 0;
                // Our change is a difference. Example: MPPoints 1030 and OrigOwnPts 1000 give +30.
                // The opponent's value is taken as reported: LoserP when we won, WinnerP when we
                // lost.
                int myPointOffs = MPPoints - ownLastPoints;

                if (IsWin)
                {
                    enemyPointOffs = LooserP;
                }
                else
                {
                    enemyPointOffs = WinnerP;
                }

                // Clan points are updated by the clan owner's id, so the opponent's clan is sent
                // with its ClanOwner, and only if the opponent has a clan id.
                if (MultiplayerData.CurrentOpponent.ClanID != null && MultiplayerData.CurrentOpponent.ClanID != string.Empty)
                {
                    UpdateClanPoints(MultiplayerData.CurrentOpponent.ClanOwner, enemyPointOffs);
                }

                if (Clan != null && Clan.ClanID != string.Empty)
                {
                    UpdateClanPoints(Clan.Owner, myPointOffs);
                }
            }
        }

        /// <summary>
        /// Finds this GameObject's ClanPlayFab, adding one if none is found, and passes it to the
        /// base handler as the checker object.
        /// </summary>
        public override void HandleResult<T>(T checker, ExecuteCloudScriptResult result)
        {
            ClanPlayFab component = base.GetComponent<ClanPlayFab>() ?? base.gameObject.AddComponent<ClanPlayFab>();
            base.HandleResult(component, result);
        }

        /// <summary>
        /// If the title data has no ClanDefinition entry, GlobalData.ClanDefinition is left as it
        /// was.
        /// </summary>
        private void LoadData(GetPlayerCombinedInfoResultPayload loadedData)
        {
            Dictionary<string, string> td = loadedData.TitleData;
            if (td.ContainsKey("ClanDefinition"))
            {
                GlobalData.ClanDefinition = JsonWrapper.DeserializeObject<ClanDefinitionAndData>(td["ClanDefinition"]);
            }
        }

        /// <summary>
        /// The "Clan" value is JSON text that is parsed again. Donated falls back to 0 when the
        /// block or the key is missing. GlobalData.ClanDefinition must already exist, which
        /// LoadData provides.
        /// </summary>
        private void ParsePeriodData(JsonObject jData)
        {
            if (jData.ContainsKey("Clan"))
            {
                JsonObject clanD = JsonWrapper.DeserializeObject<JsonObject>(Convert.ToString(jData["Clan"]));
                if (clanD.ContainsKey("Donated"))
                {
                    GlobalData.ClanDefinition.Donated = Convert.ToInt32(clanD["Donated"]);
                }
                else
                {
                    GlobalData.ClanDefinition.Donated = 0;
                }
            }
            else
            {
                GlobalData.ClanDefinition.Donated = 0;
            }
        }
        #endregion

        #region get
        /// <summary>
        /// Runs when the entity token is set, since the Entity API calls behind GetPlayerGroups
        /// need it.
        /// </summary>
        void LoadClan()
        {
            GetPlayerGroups();
        }

        private void FillCombinedData()
        {
            // Only title data is asked for here; the user data, read-only data and statistics
            // lists are left empty.
            Singleton<PlayfabManager>.Instance.InfoRequestParam = new GetPlayerCombinedInfoRequestParams
            {
                UserDataKeys = new List<string>(),
                TitleDataKeys = new List<string>(_titleDataKeys),
                UserReadOnlyDataKeys = new List<string>(),
                PlayerStatisticNames = new List<string>()
            };
        }

        /// <summary>
        /// Fetches each profile with its own request, spaced by delay seconds in a coroutine.
        /// Example: five ids at 1.4 s send requests at 0, 1.4, 2.8, 4.2 and 5.6 s. The same
        /// callback runs once per answer, in arrival order. A null callback is logged and nothing
        /// is sent.
        /// </summary>
        public void GetUsersProfiles(string[] UsersID, PlayerProfileViewConstraints profileConstraints, Action<GetPlayerProfileResult> callBack, float delay = 1.4f)
        {
            if (callBack == null)
            {
                Debug.LogError("Missing call back");
                return;
            }
            StartCoroutine(GetUsersProfilesCorutine(UsersID, profileConstraints, callBack, delay));
        }

        IEnumerator GetUsersProfilesCorutine(string[] UsersID, PlayerProfileViewConstraints profileConstraints, Action<GetPlayerProfileResult> callBack, float delay)
        {
            int i = 0;
            while (i < UsersID.Length)
            {
                GetPlayerProfileRequest request = new GetPlayerProfileRequest
                {
                    PlayFabId = UsersID[i],
                    ProfileConstraints = profileConstraints
                };

                // The next request is not held back until this one answers; the wait below only
                // spaces out the sends.
                PlayFabClientAPI.GetPlayerProfile(request, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
                yield return new WaitForSeconds(delay);
                i++;
            }
        }
        #endregion

        #region Chest
        public void BuyInstantChests(string bundleID)
        {
            // The item id goes to the "BuyInstantChests" cloud function, and the answer goes to
            // CloudScriptOkResponseTest.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "BuyInstantChests",
                FunctionParameter = new { itemID = bundleID },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };


            PlayFabClientAPI.ExecuteCloudScript(cloudScript, new Action<ExecuteCloudScriptResult>(this.CloudScriptOkResponseTest), new Action<PlayFabError>(this.OnApiError), null, null);
        }
        #endregion
        #region Clan Get
        /// <summary>
        /// With no callback, the answer goes to GetOwnClanResult, which writes into Clan. Pass a
        /// callback to look at another clan without overwriting the player's own.
        /// </summary>
        public void GetClan(string clanID, Action<ExecuteCloudScriptResult> callBack = null)
        {
            if (callBack == null)
            {
                callBack = GetOwnClanResult;
            }

            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClansData",
                FunctionParameter = new { ClanID = clanID },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// Clan is created first so that SetUpClan has a target. A non-zero error code is logged
        /// and stops the setup, which leaves Clan as it was.
        /// </summary>
        private void GetOwnClanResult(ExecuteCloudScriptResult result)
        {
            if (Clan == null)
            {
                Clan = new ClanData();
            }
            ClanErrorResponds responds = ClanErrorResponds.ParseResponds(result.FunctionResult);
            if (responds.Code != 0)
            {
                Debug.LogError("GetOwnClanResult: " + responds.Message);
                return;
            }
            SetUpClan(result);
        }

        /// <summary>
        /// Returns false when the payload has no Objects or no "Settings" entry. Otherwise it
        /// applies the settings and fires the follow-up requests, whose answers arrive later, so
        /// true means the requests were sent, not that they finished. The FunctionResult is turned
        /// into text and parsed as a GetObjectsResponse.
        /// </summary>
        public bool SetUpClan(ExecuteCloudScriptResult result)
        {
            GetObjectsResponse objectsResponse = JsonWrapper.DeserializeObject<GetObjectsResponse>(result.FunctionResult.ToString());
            if (objectsResponse == null || objectsResponse.Objects == null) return false;

            if (objectsResponse.Objects.ContainsKey("Settings"))
            {
                Clan.SetUpClanSettings(objectsResponse.Objects);
            }
            else
            {
                return false;
            }

            // Only the owner asks for pending invitations and applications to the group; ClanData
            // receives both lists.
            if (Clan.IsInClan && Clan.Owner == Singleton<PlayfabManager>.Instance.PlayfabId)
            {
                ListGroupInvitationsRequest request = new ListGroupInvitationsRequest
                {
                    Group = CreateGroupKey(Clan.ClanID)
                };
                ListGroupApplicationsRequest applicationsRequest = new ListGroupApplicationsRequest
                {
                    Group = CreateGroupKey(Clan.ClanID)
                };
                PlayFabEntityAPI.ListGroupInvitations(request, new Action<ListGroupInvitationsResponse>(Clan.LoadListInvations), new Action<PlayFabError>(this.OnApiError), null, null);
                PlayFabEntityAPI.ListGroupApplications(applicationsRequest, new Action<ListGroupApplicationsResponse>(Clan.LoadListApplications), new Action<PlayFabError>(this.OnApiError), null, null);
            }
            // Reads the player's own entity objects, not the group's, because donation records are
            // kept per player under "CardsDonation".
            PlayFabEntityAPI.GetObjects(new GetObjectsRequest
            {
                Entity = Singleton<PlayfabManager>.Instance.EntityKey
            }, new Action<GetObjectsResponse>(LoadedObjects), new Action<PlayFabError>(this.OnApiError), null, null);

            // The file version check and the policy checks read other keys of the same
            // FunctionResult.
            FilesVersion(result);
            FixClanPolicy(result);
            FixOwnPolicy();
            return true;
        }

        /// <summary>
        /// Sends name, flag hash, privacy, crown limit and the player's entity key.
        /// CreateClan(object) below parses an answer with FailID, Fail or ClanSettings keys.
        /// </summary>
        public void CreateClanFunction(string name, int flagHash, bool privateClan = false, int crownLimit = 0)
        {
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "CreateClan",
                FunctionParameter = new { ClanName = name, Flag = flagHash, Private = privateClan, CrownLimit = crownLimit, EntityKey = Singleton<PlayfabManager>.Instance.EntityKey },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScript, new Action<ExecuteCloudScriptResult>(this.CloudScriptOkResponseTest), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// Editor context-menu check of the title's global policy; ResultGlobalPolicy does nothing
        /// with the answer.
        /// </summary>
        [ContextMenu("GlobalPolicy")]
        public void TestGlobalPolicy()
        {
            PlayFabEntityAPI.GetGlobalPolicy(new GetGlobalPolicyRequest(), new Action<GetGlobalPolicyResponse>(ResultGlobalPolicy), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        public void ResultGlobalPolicy(GetGlobalPolicyResponse respons)
        {
        }

        /// <summary>
        /// NewClanMessage is reset to false first. It becomes true only when the payload lists a
        /// "Chat" file, a chat copy is already cached on the device, and either the checksum or the
        /// size differs. With no cached copy it stays false.
        /// </summary>
        private void FilesVersion(ExecuteCloudScriptResult result)
        {
            if (result.FunctionResult is JsonObject)
            {
                NewClanMessage = false;
                JsonObject fRes = (JsonObject)result.FunctionResult;
                if (fRes.ContainsKey("Files"))
                {
                    Dictionary<string, EntityProfileFileMetadata> MetaDataFiles = JsonWrapper.DeserializeObject<Dictionary<string, EntityProfileFileMetadata>>(fRes["Files"].ToString());
                    if (MetaDataFiles.ContainsKey("Chat"))
                    {
                        if (GlobalData.ClanFilesData.ChatFileLastLoaded != null)
                        {
                            NewClanMessage = MetaDataFiles["Chat"].Checksum != GlobalData.ClanFilesData.ChatFileLastLoaded.MetaData.Checksum || MetaDataFiles["Chat"].Size != GlobalData.ClanFilesData.ChatFileLastLoaded.MetaData.Size;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the clan's chat file has a Write permission for the group's "members" role.
        /// Example: clan id ABC gives resource
        /// "pfrn:data--title_player_account!ABC/Profile/Files/Chat". If no statement has that exact
        /// resource, one is added.
        /// </summary>
        public void FixClanPolicy(ExecuteCloudScriptResult result)
        {
            if (result.FunctionResult is JsonObject)
            {
                JsonObject fRes = (JsonObject)result.FunctionResult;
                if (fRes.ContainsKey("Policy"))
                {
                    bool addNewPolicy = false;
                    List<EntityPermissionStatement> policyList = JsonWrapper.DeserializeObject<List<EntityPermissionStatement>>(fRes["Policy"].ToString());
                    string chatResource = "pfrn:data--title_player_account!" + Clan.ClanID + "/Profile/Files/Chat";
                    // A match is by resource string only; the action of an existing statement is
                    // not checked here, unlike FixClanSendNewPolicy.
                    int chatPolicyIndex = policyList.FindIndex(x => x.Resource == chatResource);
                    if (chatPolicyIndex == -1)
                    {
                        JsonObject principal = new JsonObject();
                        principal.Add("MemberOf", new JsonObject());
                        ((JsonObject)principal["MemberOf"]).Add("MemberOf", Clan.ClanID);
                        ((JsonObject)principal["MemberOf"]).Add("RoleId", "members");
                        EntityPermissionStatement chatWriteStatement = new EntityPermissionStatement
                        {
                            Action = "Write",
                            Effect = EffectType.Allow,
                            Resource = chatResource,
                            Principal = principal,
                            Comment = "Allow edit chat file all members of group",
                            Condition = null
                        };
                        policyList.Add(chatWriteStatement);
                        addNewPolicy = true;
                        // Chat stays unavailable for a non-owner, since only the owner can write
                        // the group's policy.
                        IsAviableChat = false;
                    }
                    if (addNewPolicy && Clan.Owner == Singleton<PlayfabManager>.Instance.PlayfabId)
                    {
                        IsAviableChat = true;
                        // The full list, old statements plus the new one, replaces the group's
                        // policy. IsAviableChat is set before the request answers, and no success
                        // callback is given.
                        PlayFabEntityAPI.SetProfilePolicy(new SetEntityProfilePolicyRequest()
                        {
                            Entity = CreateGroupKey(Clan.ClanID),
                            Statements = policyList
                        }, null, new Action<PlayFabError>(OnApiError));
                    }
                }
            }
        }

        /// <summary>
        /// Unlike CreateClanFunction, this sends the clan id and no entity key.
        /// UpdateClanSettings(object) below applies an answer of this kind.
        /// </summary>
        public void SaveClanSettings(string clanID, int flagHash, bool privateClan = false, int crownLimit = 0)
        {
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "UpdateClanSettings",
                FunctionParameter = new { ClanID = clanID, Flag = flagHash, Private = privateClan, CrownLimit = crownLimit },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScript, new Action<ExecuteCloudScriptResult>(this.CloudScriptOkResponseTest), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// Lists every group the player's entity belongs to; GetPlayerGroupsResult picks the clan
        /// out of them.
        /// </summary>
        private void GetPlayerGroups()
        {
            ListMembershipRequest request = new ListMembershipRequest
            {
                Entity = Singleton<PlayfabManager>.Instance.EntityKey
            };
            PlayFabEntityAPI.ListMembership(request, new Action<ListMembershipResponse>(GetPlayerGroupsResult), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// Looks for the donation record of the current clan inside the player's "CardsDonation"
        /// object. Any missing piece ends at the final line, which sets LocalDonation to null
        /// without a signal.
        /// </summary>
        private void LoadedObjects(GetObjectsResponse obj)
        {
            if (obj != null && obj.Objects != null)
            {
                if (obj.Objects.ContainsKey("CardsDonation"))
                {
                    if (obj.Objects["CardsDonation"].DataObject is JsonObject)
                    {
                        JsonObject donationsByClan = (JsonObject)obj.Objects["CardsDonation"].DataObject;
                        if (donationsByClan.ContainsKey(Clan.ClanID))
                        {
                            Clan.LocalDonation = JsonWrapper.DeserializeObject<ClanCardDonation>(donationsByClan[Clan.ClanID].ToString());
                            OnLoadedDonation.Dispatch();
                            return;
                        }
                    }
                }
            }
            Clan.LocalDonation = null;
        }

        /// <summary>
        /// Picks the player's clan from their group memberships by the "Clan_" prefix. Example:
        /// group name "Clan_Wolves" gives ClanName "Wolves", and the group id becomes ClanID before
        /// GetClan loads the settings.
        /// </summary>
        private void GetPlayerGroupsResult(ListMembershipResponse response)
        {
            if (Clan == null)
            {
                Clan = new ClanData();
            }

            // Groups is read without a null check when the response is not null.
            if (response != null && response.Groups.Count > 0)
            {
                List<GroupWithRoles> clanGroup = response.Groups.FindAll(group => group.GroupName.StartsWith("Clan_"));

                if (clanGroup != null && clanGroup.Count > 0)
                {
                    // More than one clan group is only logged; the first one is used.
                    if (clanGroup.Count > 1)
                    {
                        Debug.LogError("Wut, how many clans have?");
                    }
                    Clan.ClanID = clanGroup[0].Group.Id;
                    Clan.ClanName = clanGroup[0].GroupName.Substring("Clan_".Length);
                    GetClan(clanGroup[0].Group.Id);
                }
            }
            else if (Clan.ClanID != string.Empty)
            {
                Clan = new ClanData();
            }
            // A player with no clan instead gets the invitations and applications addressed to
            // them.
            if (Clan.ClanID == string.Empty)
            {
                var request = new PlayFab.EntityModels.ListMembershipOpportunitiesRequest()
                {
                    Entity = Singleton<PlayfabManager>.Instance.EntityKey
                };
                PlayFabEntityAPI.ListMembershipOpportunities(request, new Action<ListMembershipOpportunitiesResponse>(InvationsAndAplicationsRespons), new Action<PlayFabError>(this.OnApiError), null, null);
            }
            OnClanMemebershipLoaded.Dispatch();
        }

        /// <summary>
        /// The player-side lists go into the same ClanData loaders that the owner branch in
        /// SetUpClan uses.
        /// </summary>
        void InvationsAndAplicationsRespons(ListMembershipOpportunitiesResponse Opportunities)
        {
            Clan.LoadListInvations(Opportunities.Invitations);
            Clan.LoadListApplications(Opportunities.Applications);
        }
        #endregion

        #region GetGroup
        [ContextMenu("TestGroupProfile")]
        public void GetGroupProfile()
        {
            // Editor context-menu check that reads the profile of a fixed group id.
            GetEntityProfileRequest request = new GetEntityProfileRequest
            {
                Entity = CreateGroupKey("7B4B5B1D0DB8DF93")
            };

            PlayFabEntityAPI.GetProfile(request, new Action<GetEntityProfileResponse>(GroupProfileResult), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// Builds a JSON-like text of each permission statement; FixClanOwnPolicyResult also calls
        /// this with the player's own profile.
        /// </summary>
        private void GroupProfileResult(GetEntityProfileResponse obj)
        {
            string stat = string.Empty;

            foreach (EntityPermissionStatement a in obj.Profile.Permissions)
            {
                stat += " { ";

                stat += "\n \"Action\": \"" + a.Action;
                stat += "\",\n \"Effect\": \"" + a.Effect;
                stat += "\",\n \"Principal\": " + a.Principal;
                stat += ",\n \"Resource\": \"" + a.Resource;
                stat += "\",\n \"Comment\": \"" + a.Comment;
                stat += "\",\n \"Condition\": " + a.Condition != null ? "\"" + a.Condition + "\"" : "null}\n";

            }
        }
        /// <summary>
        /// The callback receives the raw member list; RemoveMemberFromOwnClan passes
        /// Clan.SetUpMembers here to reload members.
        /// </summary>
        public void GetGroupsMembers(string ID, Action<ListGroupMembersResponse> callBack)
        {
            ListGroupMembersRequest request = new ListGroupMembersRequest
            {
                Group = CreateGroupKey(ID)
            };
            PlayFabEntityAPI.ListGroupMembers(request, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }
        #endregion
        /// <summary>
        /// Sends sendOnlyUserID = true to "GetClansToJoin"; the caller's callback reads the list.
        /// </summary>
        [ContextMenu("GetClansToJoin")]
        public void GetJoinableClans(Action<ExecuteCloudScriptResult> callback)
        {
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClansToJoin",
                FunctionParameter = new { sendOnlyUserID = true },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callback, new Action<PlayFabError>(this.OnApiError), null, null);
        }

        #region leaveClan
        /// <summary>
        /// Editor context menu that deletes the current clan; it needs Clan to be set.
        /// </summary>
        [ContextMenu("Debug Delete")]
        private void DeleteDebug()
        {
            DeleteClan(Clan.ClanID);
        }

        /// <summary>
        /// With no callback, the answer goes to CloudScriptOkResponseTest.
        /// </summary>
        public void DeleteClan(string clanID, Action<ExecuteCloudScriptResult> callBack = null)
        {
            if (callBack == null)
            {
                callBack = CloudScriptOkResponseTest;
            }

            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "DeleteClan",
                FunctionParameter = new { ClanID = clanID },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }
        #endregion
        #region Application

        /// <summary>
        /// Every group-level Entity API call here goes through this key: membership lists, policy,
        /// files and applications.
        /// </summary>
        private EntityKey CreateGroupKey(string groupID)
        {
            return new EntityKey
            {
                Id = groupID,
                Type = EntityTypes.group
            };
        }

        /// <summary>
        /// The default callback ignores the answer, so callers who need the outcome must pass their
        /// own.
        /// </summary>
        public void ApplyToClan(string clanID, Action<ExecuteCloudScriptResult> callBack = null)
        {
            if (callBack == null)
            {
                callBack = ApplyToClanResult;
            }

            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "ApplyToClan",
                FunctionParameter = new { ClanID = clanID, Entity = Singleton<PlayfabManager>.Instance.EntityKey },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }

        private void ApplyToClanResult(ExecuteCloudScriptResult obj)
        {
        }
        #endregion
        #region RemoveMember

        /// <summary>
        /// The removed player's title entity key is looked up from Clan's member data. Errors go to
        /// PlayfabManager's OnApiError instead of this class's.
        /// </summary>
        public void RemoveClanMember(string id)
        {
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "RemoveMemberFromOwnClan",
                FunctionParameter = new
                {
                    UserIDToRemove = id,
                    TitleEntityKey = Clan.GetTitleEntityKey(id),
                    ClanID = Clan.ClanID
                },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScript, new Action<ExecuteCloudScriptResult>(this.CloudScriptOkResponseTest), new Action<PlayFabError>(Singleton<PlayfabManager>.Instance.OnApiError), null, null);
        }

        #endregion

        #region PointSetter
        /// <summary>
        /// The typed call asks the SDK to turn FunctionResult into a GetPlayerStatisticsResult for
        /// the callback.
        /// </summary>
        internal void GetClansPoints(string owner, Action<ExecuteCloudScriptResult> callBack)
        {
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClanPoints",
                FunctionParameter = new { OwnerID = owner },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript<GetPlayerStatisticsResult>(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }
        #endregion

        #region ResponsData
        /// <summary>
        /// Builds a new Clan from the settings JSON returned by CreateClan. Missing keys keep their
        /// defaults; Private defaults to true. A value that is not a string turns into null through
        /// "as string". Clan is replaced whenever the text parses, but it is filled only when
        /// ClanID is non-empty, so a reply with no id leaves an empty ClanData.
        /// </summary>
        public void ParseCreatedClanSettings(string rawData)
        {
            JsonObject data = JsonWrapper.DeserializeObject<JsonObject>(rawData);

            string ClanID = string.Empty;
            string ClanName = string.Empty;
            int flagData = 0;
            int MaxMembers = 0;
            string ownerTitle = string.Empty;
            bool Private = true;
            int crownLimit = 0;
            int crowns = 0;


            if (data != null)
            {
                if (data.ContainsKey("ClanID"))
                {
                    ClanID = (data["ClanID"] as string);
                }

                if (data.ContainsKey("ClanName"))
                {
                    ClanName = data["ClanName"] as string;
                }

                if (data.ContainsKey("ClanMaxMembers"))
                {
                    MaxMembers = Convert.ToInt32(data["ClanMaxMembers"]);
                }
                if (data.ContainsKey("Owner"))
                {
                    ownerTitle = data["Owner"] as string;
                }
                if (data.ContainsKey("ClanFlag"))
                {
                    flagData = Convert.ToInt32(data["ClanFlag"]);
                }
                if (data.ContainsKey("Private"))
                {
                    Private = Convert.ToBoolean(data["Private"]);
                }

                if (data.ContainsKey("CrownLimit"))
                {
                    crownLimit = Convert.ToInt32(data["CrownLimit"]);
                }

                if (data.ContainsKey("Crowns"))
                {
                    crowns = Convert.ToInt32(data["Crowns"]);
                }

                // A new clan starts with its owner as the only member.
                string[] membersList = new string[1] { ownerTitle };
                Clan = new ClanData();

                if (ClanID != string.Empty)
                {
                    Clan.ClanID = ClanID;
                    Clan.ClanName = ClanName;
                    Clan.Owner = ownerTitle;
                    Clan.Members = new List<string>(membersList);
                    Clan.MaxMembers = MaxMembers;
                    Clan.FlagData = flagData;
                    Clan.IsPrivate = Private;
                    Clan.CrownLimit = crownLimit;
                    Clan.ClanCrowns = crowns;
                }
            }
        }

        /// <summary>
        /// Goes through the same membership lookup as login, so OnClanMemebershipLoaded fires
        /// again.
        /// </summary>
        public void ReloadClanData()
        {
            GetPlayerGroups();
        }

        #endregion
        #region InviteRequest
        /// <summary>
        /// Removes the applicant's application to the current clan, which turns the request down.
        /// </summary>
        internal void DeclineMemberRequest(EntityKey key, Action<EmptyResult> callBack)
        {
            RemoveGroupApplicationRequest request = new RemoveGroupApplicationRequest
            {
                Entity = key,
                Group = CreateGroupKey(Clan.ClanID)
            };
            PlayFabEntityAPI.RemoveGroupApplication(request, callBack, new Action<PlayFabError>(OnApiError), null, null);
        }

        internal void AcceptMemberRequest(EntityWithLineage Entity, Action<ExecuteCloudScriptResult> callBack)
        {
            // The PlayFab player id is taken from the applicant's entity lineage, and the entity
            // key is taken as it is.
            AcceptMemberRequest(ClanData.GetPlayfabIDFromLineage(Entity), Entity.Key, callBack);
        }

        internal void AcceptMemberRequest(string MemberPlayfabID, EntityKey MemberKey, Action<ExecuteCloudScriptResult> callBack)
        {

            // Acceptance runs in cloud script with the group key, the member's entity key and
            // their PlayFab id.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "AcceptMemberRequest",
                FunctionParameter = new { Group = CreateGroupKey(Clan.ClanID), Member = MemberKey, MemberPlayfabID = MemberPlayfabID },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);

        }
        #endregion
        #region AddingPoints
        /// <summary>
        /// diffPoints is a change, not a total, and is addressed by the clan owner's id.
        /// MatchResult is the caller here; the answer goes to CloudScriptOkResponseTest.
        /// </summary>
        internal void UpdateClanPoints(string ownerID, int diffPoints)
        {
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "UpdateClanPoints",
                FunctionParameter = new { OwnerID = ownerID, Points = diffPoints, Fixed = true },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScript, new Action<ExecuteCloudScriptResult>(this.CloudScriptOkResponseTest), new Action<PlayFabError>(this.OnApiError), null, null);
        }
        #endregion

        #region Sreach

        public void SreachForClan(string clanName, Action<ExecuteCloudScriptResult> callBack)
        {
            // Finds a clan by name through "GetClanByName"; the callback reads the result.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClanByName",
                FunctionParameter = new { Name = clanName },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);

        }

        internal void GetClanSettingsByOwner(string ownerID, Action<ExecuteCloudScriptResult> callBack)
        {
            // Looks up a clan's settings by its owner's id instead of its clan id.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClanSettingsByOwner",
                FunctionParameter = new { Owner = ownerID },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }
        #endregion

        #region ClanLeader
        internal void GetClansLeaderboard(Action<ExecuteCloudScriptResult> callBack, int page = 0)
        {
            // The anonymous object's property is named "page", so the cloud function receives a
            // "page" parameter, which defaults to 0.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClansLeaderboard",
                FunctionParameter = new { page },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }
        #endregion

        internal void FixClanStatistics(string owner, int points)
        {
            // Unlike UpdateClanPoints, this sends Points without the Fixed flag. The answer goes
            // to CloudScriptOkResponseTest; FixClanStatistics(object) takes no action on it.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "FixClanStatistics",
                FunctionParameter = new
                {
                    OwnerID = owner,
                    Points = points
                },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, new Action<ExecuteCloudScriptResult>(this.CloudScriptOkResponseTest), new Action<PlayFabError>(this.OnApiError), null, null);

        }

        #region Donation
        internal void ClanDonateCard(string clanID, EntityKey target, int count, Action<ExecuteCloudScriptResult> callBack)
        {
            // Target is the entity key of the member whose request is being filled; Count is how
            // many cards are given.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "Donate",
                FunctionParameter = new
                {

                    Target = target,
                    ClanID = clanID,
                    Count = count

                },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }
        internal void ClanDonationRequest(string card, string clanID)
        {
            // Sends the player's entity key under the parameter name "TittleID".
            // DonationRequest(object) below stores a result of this kind as LocalDonation.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "DonationRequest",
                FunctionParameter = new
                {

                    TittleID = Singleton<PlayfabManager>.Instance.EntityKey,
                    CardToDonate = card,
                    ClanID = clanID
                },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, new Action<ExecuteCloudScriptResult>(this.CloudScriptOkResponseTest), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        internal void ClaimDonation(Action<ExecuteCloudScriptResult> callBack)
        {
            // Claims the donations gathered for the player in the current clan, so Clan must be
            // set.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "ClaimDonate",
                FunctionParameter = new
                {
                    TittleID = Singleton<PlayfabManager>.Instance.EntityKey,
                    ClanID = Clan.ClanID,
                },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }


        internal void GetMemberDonationAndInfo(string playfabID, EntityKey titleID, bool loadInfo, Action<ExecuteCloudScriptResult> callBack)
        {
            // loadInfo asks the cloud function to send member info along with the donation data.
            ExecuteCloudScriptRequest cloudScript = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetDonationAndInfo",
                FunctionParameter = new
                {
                    PlayfabID = playfabID,
                    TittleID = titleID,
                    LoadInfo = loadInfo
                },
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(cloudScript, callBack, new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// Reads the player's own entity profile so that FixClanSendNewPolicy can check its
        /// permissions; also on the editor context menu.
        /// </summary>
        [ContextMenu("Test")]
        void FixOwnPolicy()
        {

            PlayFabEntityAPI.GetProfile(new GetEntityProfileRequest
            {
                Entity = Singleton<PlayfabManager>.Instance.EntityKey
            }, FixClanOwnPolicyResult, new Action<PlayFabError>(this.OnApiError), null, null);
        }

        private void FixClanOwnPolicyResult(GetEntityProfileResponse obj)
        {
            // Nothing is changed when the profile or its permission list is missing.
            if (obj.Profile != null && obj.Profile.Permissions != null)
            {
                FixClanSendNewPolicy(obj.Profile.Permissions);
                GroupProfileResult(obj);
            }
        }

        /// <summary>
        /// Makes the player's "CardsDonation" object readable by any principal ("*"). A missing
        /// statement is added, and an existing one with another action is switched to "Read".
        /// Example: an existing "Write" statement becomes "Read" and the list is sent. The passed
        /// list is changed in place, and the request goes out only when something changed.
        /// </summary>
        private void FixClanSendNewPolicy(List<EntityPermissionStatement> oldData)
        {
            bool addNewPolicy = false;
            string Donations = "pfrn:data--title_player_account!" + Singleton<PlayfabManager>.Instance.EntityKey.Id + "/Profile/Objects/CardsDonation";

            int DonationPolicyIndex = oldData.FindIndex(x => x.Resource == Donations);
            if (DonationPolicyIndex == -1)
            {
                EntityPermissionStatement DonationsPolicy = new EntityPermissionStatement
                {
                    Action = "Read",
                    Effect = EffectType.Allow,
                    Resource = Donations,
                    Principal = "*",
                    Comment = "Donation available",
                    Condition = null
                };
                oldData.Add(DonationsPolicy);
                addNewPolicy = true;
            }
            else if (oldData[DonationPolicyIndex].Action != "Read")
            {
                oldData[DonationPolicyIndex].Action = "Read";
                addNewPolicy = true;
            }

            if (addNewPolicy)
            {
                PlayFabEntityAPI.SetProfilePolicy(new SetEntityProfilePolicyRequest()
                {
                    Entity = Singleton<PlayfabManager>.Instance.EntityKey,
                    Statements = oldData
                }, null, new Action<PlayFabError>(OnApiError));
            }
        }

        /// <summary>
        /// Expects a JsonObject keyed by clan id. On a match it stores the record as LocalDonation
        /// and logs an analytics event; otherwise it clears LocalDonation.
        /// </summary>
        public void DonationRequest(object result)
        {
            JsonObject fun = result as JsonObject;
            if (fun != null && fun.ContainsKey(Clan.ClanID))
            {
                Clan.LocalDonation = JsonWrapper.DeserializeObject<ClanCardDonation>(fun[Clan.ClanID].ToString());
                Assets.Scripts.Utils.Firebase.FirebaseManager.LogClanCardRequested();
            }
            else
            {
                Clan.LocalDonation = null;
            }
        }
        #endregion


        #region operation
        /// <summary>
        /// Treats the answer as an error when the code is non-zero or any message is present.
        /// Example: code 0 with message "x" dispatches -1, and code 5 dispatches 5. Only a clean
        /// answer is applied to Clan and dispatches 0.
        /// </summary>
        public void UpdateClanSettings(object result)
        {
            JsonObject fun = result as JsonObject;
            ClanErrorResponds responds = ClanErrorResponds.ParseResponds(result);
            if (responds.Code != 0 || (responds.Message != null && responds.Message != string.Empty))
            {
                Debug.LogErrorFormat("Update clan settings Error  {0} : {1}", responds.Code, responds.Message);
                if (responds.Code == 0)
                {
                    OnClanSettingChange.Dispatch(-1);
                }
                else
                {
                    OnClanSettingChange.Dispatch(responds.Code);
                }
            }
            else
            {
                Clan.SetupClanSettings(fun);
                OnClanSettingChange.Dispatch(0);
            }
        }

        /// <summary>
        /// Keys are checked in order: FailID, then Fail, then ClanSettings. An answer with none of
        /// them dispatches nothing. The ClanSettings value is JSON text and is parsed into a new
        /// Clan before 0 is dispatched.
        /// </summary>
        public void CreateClan(object result)
        {
            if (result != null)
            {
                object check;
                JsonObject fun = result as JsonObject;
                if (fun != null)
                {
                    if (fun.TryGetValue("FailID", out check))
                    {
                        Instance.OnTryClanCreated.Dispatch(Convert.ToInt32(check));
                    }
                    else if (fun.TryGetValue("Fail", out check))
                    {
                        Instance.OnTryClanCreated.Dispatch(-1);
                    }
                    else if (fun.TryGetValue("ClanSettings", out check))
                    {
                        ParseCreatedClanSettings(Convert.ToString(check));
                        Instance.OnTryClanCreated.Dispatch(0);
                    }
                }
            }
        }

        /// <summary>
        /// An answer with neither FailID nor Fail dispatches nothing, so listeners hear only about
        /// failures from here.
        /// </summary>
        public void AddMemberToClan(object result)
        {
            if (result != null)
            {
                object check;
                JsonObject fun = result as JsonObject;
                if (fun != null)
                {
                    if (fun.TryGetValue("FailID", out check))
                    {
                        OnMemberAddToClan.Dispatch(Convert.ToInt32(check));
                    }
                    else if (fun.TryGetValue("Fail", out check))
                    {
                        OnMemberAddToClan.Dispatch(-1);
                    }
                }
            }
        }

        /// <summary>
        /// On success the answer itself is a member list and is applied at once. On an error code,
        /// the member list is fetched again from the server so local state matches the group.
        /// </summary>
        public void RemoveMemberFromOwnClan(object result)
        {
            ClanErrorResponds responds = ClanErrorResponds.ParseResponds(result);
            if (responds.Code == 0)
            {
                JsonObject fun = result as JsonObject;
                if (fun != null)
                {
                    ListGroupMembersResponse list = JsonWrapper.DeserializeObject<ListGroupMembersResponse>(result.ToString());
                    if (list != null)
                    {
                        Clan.SetUpMembers(list);
                    }
                }
            }
            else
            {
                GetGroupsMembers(Instance.Clan.ClanID, Instance.Clan.SetUpMembers);
            }
        }

        /// <summary>
        /// The answer to a points update needs no local change.
        /// </summary>
        public void UpdateClanPoints(object result)
        {
        }

        /// <summary>
        /// The answer of FixClanStatistics, which HandleResult routes here by name; nothing to apply.
        /// </summary>
        public void FixClanStatistics(object result)
        {
        }


        [ContextMenu("TestSaved")]
        public void TestSavedData()
        {
        }
        #endregion
        #region UploadFiles
        /// <summary>
        /// Refreshes only the clan's chat file. It is refused while any file step holds the lock.
        /// The lock added here is released in OnGetChatFileMeta.
        /// </summary>
        public void GetChat()
        {
            if (!GlobalFileLock.IsUnlocked)
            {
                GlobalFileLock.PrintHistory();
                Log.Error("This example overly restricts file operations for safety. Careful consideration must be made when doing multiple file operations in parallel to avoid conflict. GlobalFileLock: " + GlobalFileLock);
                return;
            }
            GlobalFileLock.AddLock("GetChat");

            GetFilesRequest request = new GetFilesRequest
            {
                Entity = CreateGroupKey(Clan.ClanID)
            };

            PlayFabEntityAPI.GetFiles(request, new Action<GetFilesResponse>(OnGetChatFileMeta), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// The text is cached before the lock check in the private overload. If another step holds
        /// the lock, the text stays cached but nothing is sent.
        /// </summary>
        public void UploadFile(string name, string rawData, bool checkVersion = false)
        {
            if (_entityFileJson.ContainsKey(name))
            {
                _entityFileJson[name].SetData(rawData);
            }
            else
            {
                _entityFileJson.Add(name, new FileData(rawData));
            }
            UploadFile(name, checkVersion);
        }

        /// <summary>
        /// Reloads all group files. The lock taken here is released in OnGetFileMeta after
        /// downloads for changed files have started.
        /// </summary>
        private void LoadAllFiles()
        {
            if (!GlobalFileLock.IsUnlocked)
            {
                GlobalFileLock.PrintHistory();
                Log.Error("There is another file operation running. Careful consideration must be made when doing multiple file operations in parallel to avoid conflict.");
                return;
            }
            GlobalFileLock.AddLock("LoadAllFiles");
            GetFilesRequest request = new GetFilesRequest
            {
                Entity = CreateGroupKey(Clan.ClanID)
            };
            PlayFabEntityAPI.GetFiles(request, new Action<GetFilesResponse>(OnGetFileMeta), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// Rebuilds the cache from server metadata. Files whose checksum and size match the cached
        /// entry keep their data, changed or new ones are downloaded, and files no longer on the
        /// server drop out.
        /// </summary>
        private void OnGetFileMeta(GetFilesResponse result)
        {
            Dictionary<string, FileData> tempOldData = _entityFileJson;
            _entityFileJson = new Dictionary<string, FileData>();
            foreach (KeyValuePair<string, GetFileMetadata> v in result.Metadata)
            {
                // Example: three files with one changed give one GetActualFile, which adds a lock,
                // so the count is 1 after the remove below and OnFileLoaded waits for that
                // download.
                if (tempOldData.ContainsKey(v.Key) && tempOldData[v.Key].MetaData.Checksum == v.Value.Checksum && tempOldData[v.Key].MetaData.Size == v.Value.Size)
                {
                    _entityFileJson.Add(v.Key, tempOldData[v.Key]);
                }
                else
                {
                    _entityFileJson.Add(v.Key, new FileData(v.Value));
                    GetActualFile(v.Value);
                }
            }
            GlobalFileLock.RemoveLock("OnGetFileMeta");
            // True here only when no downloads were started, or when the lock has timed out.
            if (GlobalFileLock.Finished())
            {
                OnFileLoaded.Dispatch();
            }
        }

        /// <summary>
        /// When the server's chat matches the copy persisted on the device, that copy is reused
        /// with no download. Otherwise a fresh entry with the new metadata is made and the text is
        /// downloaded. With no "Chat" file on the server the cache is left alone.
        /// </summary>
        private void OnGetChatFileMeta(GetFilesResponse result)
        {
            if (result.Metadata.ContainsKey("Chat"))
            {
                if (GlobalData.ClanFilesData.ChatFileLastLoaded != null && GlobalData.ClanFilesData.ChatFileLastLoaded.MetaData.Checksum == result.Metadata["Chat"].Checksum && GlobalData.ClanFilesData.ChatFileLastLoaded.MetaData.Size == result.Metadata["Chat"].Size)
                {
                    if (_entityFileJson.ContainsKey("Chat"))
                    {
                        _entityFileJson["Chat"] = GlobalData.ClanFilesData.ChatFileLastLoaded;
                    }
                    else
                    {
                        _entityFileJson.Add("Chat", GlobalData.ClanFilesData.ChatFileLastLoaded);
                    }
                }
                else
                {
                    if (_entityFileJson.ContainsKey("Chat"))
                    {
                        _entityFileJson["Chat"] = new FileData(result.Metadata["Chat"]);
                        // Download when the fresh entry carries no text yet.
                        if (_entityFileJson["Chat"].Data == null || _entityFileJson["Chat"].Data == string.Empty)
                        {
                            GetActualFile(result.Metadata["Chat"]);
                        }
                    }
                    else
                    {
                        _entityFileJson.Add("Chat", new FileData(result.Metadata["Chat"]));
                        GetActualFile(result.Metadata["Chat"]);
                    }
                }
            }
            GlobalFileLock.RemoveLock("OnGetChatMetaFile");
            if (GlobalFileLock.Finished())
            {
                OnFileLoaded.Dispatch();
            }
        }

        /// <summary>
        /// Each download holds its own lock until its callback. The cache entry for
        /// fileData.FileName must exist before the call, which every caller ensures. A downloaded
        /// chat is also persisted as ChatFileLastLoaded and clears NewClanMessage.
        /// </summary>
        private void GetActualFile(GetFileMetadata fileData)
        {
            GlobalFileLock.AddLock("GetActualFile");
            PlayFabHttp.SimpleGetCall(fileData.DownloadUrl,
                result =>
                {
                    // Bytes are decoded as UTF-8, matching the encoding used for uploads in
                    // OnInitFileUpload.
                    _entityFileJson[fileData.FileName].Data = Encoding.UTF8.GetString(result);
                    if (fileData.FileName == "Chat")
                    {
                        GlobalData.ClanFilesData.ChatFileLastLoaded = _entityFileJson[fileData.FileName];
                        GlobalData.ClanFilesDS.Save();
                        NewClanMessage = false;
                    }
                    GlobalFileLock.RemoveLock("GetActualFile");
                    if (GlobalFileLock.Finished())
                    {
                        OnFileLoaded.Dispatch();
                    }
                }, DownloadError);
        }

        /// <summary>
        /// The failed download's lock is released first. A "404 Not Found" during a chat append
        /// retries the whole cycle after 10 seconds. Any other error dispatches OnFileLoaded so
        /// listeners are not left waiting.
        /// </summary>
        private void DownloadError(string error)
        {
            GlobalFileLock.RemoveLock("Downloaderror");
            Debug.LogError(error);
            if (error == "404 Not Found" && _pendingFileName != string.Empty)
            {
                Invoke("OnRefreshFile", 10);
                return;
            }
            OnFileLoaded.Dispatch();
        }

        /// <summary>
        /// Starts an append cycle. The baseline metadata comes from the previous GetFiles answer
        /// during a retry, and otherwise from the cached file, or null when nothing is cached. A
        /// fresh GetFiles then tells whether the server copy still matches.
        /// </summary>
        public void UpdateChatFile(string fileName, string newMessage)
        {
            _pendingMessage = newMessage;
            _pendingFileName = fileName;
            _pendingFileMetaData = _pendingFilesData == null ? (_entityFileJson.ContainsKey(fileName) ? _entityFileJson[fileName].MetaData : null) : _pendingFilesData.Metadata[_pendingFileName];

            GetFilesRequest filesReq = new GetFilesRequest()
            {
                Entity = CreateGroupKey(Clan.ClanID),
            };

            PlayFabEntityAPI.GetFiles(filesReq, new Action<GetFilesResponse>(CheckPendingFiles), new Action<PlayFabError>(this.OnApiError), null, null);
        }

        /// <summary>
        /// Example: baseline checksum A and server A means the cached text is current, so the line
        /// is appended and uploaded with a version check. Server B means the file is downloaded,
        /// and the cycle restarts with B as baseline. No server file means a new one is built from
        /// the cached text or from empty.
        /// </summary>
        private void CheckPendingFiles(GetFilesResponse respons)
        {
            _pendingFilesData = respons;
            if (_pendingFilesData.Metadata.ContainsKey(_pendingFileName))
            {
                if (_pendingFileMetaData != null && _pendingFilesData.Metadata[_pendingFileName].Checksum == _pendingFileMetaData.Checksum && _pendingFilesData.Metadata[_pendingFileName].Size == _pendingFileMetaData.Size)
                {
                    string data = ClanChatWindowController.AddLineToChatFile(_entityFileJson[_pendingFileName].Data, _pendingMessage);
                    // The baseline moves forward to what the upload is based on.
                    _pendingFileMetaData = _pendingFilesData.Metadata[_pendingFileName];
                    UploadFile(_pendingFileName, data, true);
                }
                else
                {
                    if (!_entityFileJson.ContainsKey(_pendingFileName))
                    {
                        // RefreshFile downloads into this entry, so it must exist first.
                        _entityFileJson.Add(_pendingFileName, new FileData(_pendingFilesData.Metadata[_pendingFileName]));
                    }
                    RefreshFile(_pendingFileName);
                }
            }
            else
            {
                string data = string.Empty;
                if (_entityFileJson.ContainsKey(_pendingFileName))
                {
                    data = ClanChatWindowController.AddLineToChatFile(_entityFileJson[_pendingFileName].Data, _pendingMessage);
                }
                else
                {
                    data = ClanChatWindowController.AddLineToChatFile(string.Empty, _pendingMessage);
                }

                UploadFile(_pendingFileName, data, true);
            }
        }

        private void RefreshFile(string fileName)
        {
            // AddOnce makes the retry run a single time when the download finishes and
            // OnFileLoaded fires.
            OnFileLoaded.AddOnce(OnRefreshFile);
            GetActualFile(_pendingFilesData.Metadata[_pendingFileName]);
        }

        /// <summary>
        /// Also called by name through Invoke after 10-second delays in DownloadError and
        /// FinalizeError.
        /// </summary>
        private void OnRefreshFile()
        {
            UpdateChatFile(_pendingFileName, _pendingMessage);
        }

        /// <summary>
        /// First of three upload steps: InitiateFileUploads, an HTTP PUT of the bytes, then
        /// FinalizeFileUploads. This lock stays held until finalize succeeds or the PUT fails. With
        /// checkVersion, the last GetFiles ProfileVersion is sent, so a profile changed in between
        /// yields EntityProfileVersionMismatch; _pendingFilesData must then be set.
        /// </summary>
        private void UploadFile(string fileName, bool checkVersion = false)
        {
            if (!GlobalFileLock.IsUnlocked)
            {
                GlobalFileLock.PrintHistory();
                Log.Error("There is another file operation running. Careful consideration must be made when doing multiple file operations in parallel to avoid conflict.");
                return;
            }

            ActiveUploadFileName = fileName;
            GlobalFileLock.AddLock("UploadFile");
            InitiateFileUploadsRequest initFile = new InitiateFileUploadsRequest()
            {
                Entity = CreateGroupKey(Clan.ClanID),
                FileNames = new List<string> { ActiveUploadFileName },
                ProfileVersion = checkVersion ? (int?)_pendingFilesData.ProfileVersion : null,
            };

            PlayFabEntityAPI.InitiateFileUploads(initFile, new Action<InitiateFileUploadsResponse>(OnInitFileUpload), new Action<PlayFabError>(OnInitFailed), null, null);
        }

        /// <summary>
        /// Builds an abort for the half-started upload; which retry follows depends on the error.
        /// </summary>
        private void OnInitFailed(PlayFabError error)
        {
            AbortFileUploadsRequest abortFileReq = new AbortFileUploadsRequest()
            {
                Entity = CreateGroupKey(Clan.ClanID),
                FileNames = new List<string>() { ActiveUploadFileName }
            };

            switch (error.Error)
            {
                // Lock trace: UploadFile left 1, the add makes 2 and the remove below makes 1,
                // then the abort callback brings it to 0 before the whole append cycle restarts
                // against the new profile.
                case PlayFabErrorCode.EntityProfileVersionMismatch:
                    GlobalFileLock.AddLock("InitFailed profile version");
                    PlayFabEntityAPI.AbortFileUploads(abortFileReq, result =>
                    {
                        GlobalFileLock.RemoveLock("AbortUploading");
                        OnRefreshFile();
                    }, new Action<PlayFabError>(OnInitFailedError), null, null);
                    GlobalFileLock.RemoveLock("InitFailed  profile version");
                    break;
                // A pending operation is aborted and the upload is retried without a version
                // check.
                case PlayFabErrorCode.EntityFileOperationPending:
                    GlobalFileLock.AddLock("InitFailed wait on pending file");
                    PlayFabEntityAPI.AbortFileUploads(abortFileReq, result =>
                    {
                        GlobalFileLock.RemoveLock("AbortUploading");
                        UploadFile(ActiveUploadFileName);
                    }, new Action<PlayFabError>(OnInitFailedError), null, null);
                    GlobalFileLock.RemoveLock("InitFailed wait on pending file");
                    break;
                default:
                    OnApiError(error);
                    break;
            }
        }

        /// <summary>
        /// NoEntityFileOperationPending means there was nothing to abort, so the upload lock is
        /// released and the upload is tried again.
        /// </summary>
        private void OnInitFailedError(PlayFabError error)
        {
            switch (error.Error)
            {
                case PlayFabErrorCode.NoEntityFileOperationPending:
                    GlobalFileLock.RemoveLock("OnInitFailedError");
                    UploadFile(ActiveUploadFileName);
                    break;
                default:
                    OnApiError(error);
                    break;
            }
        }

        /// <summary>
        /// Uploads the cached text, or "[]" when the file is not cached, to the first upload URL.
        /// The add and the remove around the PUT cancel out at once, so the count stays at
        /// UploadFile's 1 until finalize.
        /// </summary>
        private void OnInitFileUpload(InitiateFileUploadsResponse response)
        {
            FileData data;
            if (!_entityFileJson.TryGetValue(ActiveUploadFileName, out data))
            {
                data = new FileData("[]");
            }
            byte[] buffer = Encoding.UTF8.GetBytes(data.Data);
            GlobalFileLock.AddLock("InitFileUpload");
            PlayFabHttp.SimplePutCall(response.UploadDetails[0].UploadUrl, buffer, FinalizeUpload, error =>
            {
                Debug.LogError(error);
                GlobalFileLock.RemoveLock("UploadError");
                _pendingMessage = string.Empty;
                _pendingFileName = string.Empty;
                _pendingFileMetaData = null;
                _pendingFilesData = null;
                OnFileUploaded.Dispatch();
            });
            GlobalFileLock.RemoveLock("FinishInitiateUploads");
        }

        /// <summary>
        /// Lock trace: 1 becomes 2 and then 1 again by the end of this method; OnUploadSuccess
        /// brings it to 0.
        /// </summary>
        private void FinalizeUpload()
        {
            GlobalFileLock.AddLock(" Start FinalizeFileUploads");
            FinalizeFileUploadsRequest finalizeReq = new FinalizeFileUploadsRequest()
            {
                Entity = CreateGroupKey(Clan.ClanID),
                FileNames = new List<string>() { ActiveUploadFileName }
            };

            PlayFabEntityAPI.FinalizeFileUploads(finalizeReq, new Action<FinalizeFileUploadsResponse>(OnUploadSuccess), new Action<PlayFabError>(FinalizeError), null, null);
            GlobalFileLock.RemoveLock("Finish SimplePutCall");
        }

        private void FinalizeError(PlayFabError error)
        {
            switch (error.Error)
            {
                // A missing file clears every lock, then restarts the append cycle after 10
                // seconds.
                case PlayFabErrorCode.FileNotFound:
                    GlobalFileLock.ClearLock();
                    Invoke("OnRefreshFile", 10);
                    break;
                default:
                    OnApiError(error);
                    break;
            }
        }

        /// <summary>
        /// Stores the new metadata so the next CheckPendingFiles sees a match, and persists the
        /// chat copy. It then clears the pending state, signals the upload and clears lock history
        /// if the lock is free.
        /// </summary>
        private void OnUploadSuccess(FinalizeFileUploadsResponse result)
        {
            if (result.Metadata.ContainsKey(_pendingFileName) && _entityFileJson.ContainsKey(_pendingFileName))
            {
                _entityFileJson[_pendingFileName].MetaData = result.Metadata[_pendingFileName];
                if (_pendingFileName == "Chat")
                {
                    GlobalData.ClanFilesData.ChatFileLastLoaded = _entityFileJson[_pendingFileName];
                    GlobalData.ClanFilesData.Save();
                }
            }
            GlobalFileLock.RemoveLock("FinalizeFileUploads");
            _pendingMessage = string.Empty;
            _pendingFileName = string.Empty;
            _pendingFileMetaData = null;
            _pendingFilesData = null;
            OnFileUploaded.Dispatch();
            GlobalFileLock.Finished();
        }

        /// <summary>
        /// Never returns null: a missing file or missing text gives an empty string.
        /// </summary>
        public string GetFiles(string name)
        {
            if (_entityFileJson != null && _entityFileJson.ContainsKey(name))
            {
                return _entityFileJson[name].Data != null ? _entityFileJson[name].Data : string.Empty;
            }
            return string.Empty;
        }
        #endregion
    }
}

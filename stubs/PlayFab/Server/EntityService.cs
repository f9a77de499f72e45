// Stand-in internals (not a PlayFab API): the stand-in server's side of the entity API - groups
// with roles, applications and invitations, entity objects, files and profile policies.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.EntityModels;

namespace Stubs.PlayFab
{
    public static class EntityService
    {
        public const string AdminRole = "admins";
        public const string MemberRole = "members";

        #region Entities and groups

        /// <summary>The entity's record; NotFound for a title player or group the server does not know.</summary>
        public static EntityRecord Entity(EntityKey key)
        {
            Accounts.Current();
            if (key == null || string.IsNullOrEmpty(key.Id))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "Entity is required");
            }
            EntityTypes type = key.Type ?? ParseType(key.TypeString);
            EntityRecord entity;
            if (!PlayFabServer.State.Entities.TryGetValue(EntityRecord.KeyOf(type, key.Id), out entity))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "Entity not found: " + type + " " + key.Id, 404);
            }
            return entity;
        }

        private static EntityTypes ParseType(string typeString)
        {
            EntityTypes type;
            return typeString != null && Enum.TryParse(typeString, out type) ? type : EntityTypes.title_player_account;
        }

        public static EntityKey Key(EntityTypes type, string id)
        {
            return new EntityKey { Id = id, Type = type, TypeString = type.ToString() };
        }

        /// <summary>A title player with its lineage (the master account is the player's PlayFabId).</summary>
        public static EntityWithLineage WithLineage(string titlePlayerId)
        {
            var entity = new EntityWithLineage
            {
                Key = Key(EntityTypes.title_player_account, titlePlayerId),
                Lineage = new Dictionary<string, EntityKey>
                {
                    { EntityTypes.title.ToString(), Key(EntityTypes.title, PlayFabSettings.TitleId) }
                }
            };
            PlayerRecord player = Accounts.FindByEntity(titlePlayerId);
            if (player != null)
            {
                entity.Lineage[EntityTypes.master_player_account.ToString()] = Key(EntityTypes.master_player_account, player.PlayFabId);
            }
            return entity;
        }

        public static GroupRecord Group(EntityKey key)
        {
            Entity(key);
            GroupRecord group;
            if (!PlayFabServer.State.Groups.TryGetValue(key.Id, out group))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "Group not found: " + key.Id, 404);
            }
            return group;
        }

        /// <summary>A new group with its creator as admin and member; the name must be unused.</summary>
        public static GroupRecord CreateGroup(string name, PlayerRecord creator)
        {
            ServerState state = PlayFabServer.State;
            if (state.Groups.Values.Any(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "GroupNameNotAvailable: " + name);
            }
            var group = new GroupRecord { Id = Accounts.NewId(), Name = name, Created = PlayFabServer.Now };
            group.Roles[AdminRole] = new List<string> { creator.EntityId };
            group.Roles[MemberRole] = new List<string> { creator.EntityId };
            state.Groups[group.Id] = group;
            state.Entities[EntityRecord.KeyOf(EntityTypes.group, group.Id)] = new EntityRecord { Id = group.Id, Type = EntityTypes.group };
            return group;
        }

        public static void DeleteGroup(GroupRecord group)
        {
            ServerState state = PlayFabServer.State;
            state.Groups.Remove(group.Id);
            EntityRecord entity;
            string key = EntityRecord.KeyOf(EntityTypes.group, group.Id);
            if (state.Entities.TryGetValue(key, out entity))
            {
                foreach (FileRecord file in entity.Files.Values)
                {
                    state.FileContents.Remove(file.StorageKey);
                }
                state.Entities.Remove(key);
            }
        }

        public static bool IsMember(GroupRecord group, string titlePlayerId)
        {
            return group.Roles.Values.Any(members => members.Contains(titlePlayerId));
        }

        public static void AddMember(GroupRecord group, string titlePlayerId, string roleId = MemberRole)
        {
            List<string> members;
            if (!group.Roles.TryGetValue(roleId, out members))
            {
                members = group.Roles[roleId] = new List<string>();
            }
            if (!members.Contains(titlePlayerId))
            {
                members.Add(titlePlayerId);
            }
            group.Applications.Remove(titlePlayerId);
            group.Invitations.Remove(titlePlayerId);
        }

        public static void RemoveMember(GroupRecord group, string titlePlayerId)
        {
            foreach (List<string> members in group.Roles.Values)
            {
                members.Remove(titlePlayerId);
            }
        }

        /// <summary>The groups the title player belongs to.</summary>
        public static List<GroupRecord> GroupsOf(string titlePlayerId)
        {
            return PlayFabServer.State.Groups.Values.Where(g => IsMember(g, titlePlayerId)).ToList();
        }

        private static GroupApplication Application(GroupRecord group, string entityId, DateTime expires)
        {
            return new GroupApplication { Entity = WithLineage(entityId), Expires = expires, Group = Key(EntityTypes.group, group.Id) };
        }

        private static GroupInvitation Invitation(GroupRecord group, string entityId, DateTime expires)
        {
            string admin = group.Roles.ContainsKey(AdminRole) ? group.Roles[AdminRole].FirstOrDefault() : null;
            return new GroupInvitation
            {
                Expires = expires,
                Group = Key(EntityTypes.group, group.Id),
                InvitedByEntity = admin != null ? WithLineage(admin) : null,
                InvitedEntity = WithLineage(entityId),
                RoleId = MemberRole
            };
        }

        /// <summary>Drops applications and invitations past their expiry.</summary>
        private static void Expire(GroupRecord group)
        {
            DateTime now = PlayFabServer.Now;
            foreach (string id in group.Applications.Where(a => a.Value <= now).Select(a => a.Key).ToList())
            {
                group.Applications.Remove(id);
            }
            foreach (string id in group.Invitations.Where(a => a.Value <= now).Select(a => a.Key).ToList())
            {
                group.Invitations.Remove(id);
            }
        }

        public static ListMembershipResponse ListMembership(ListMembershipRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            var groups = new List<GroupWithRoles>();
            foreach (GroupRecord group in GroupsOf(entity.Id))
            {
                EntityRecord groupEntity = PlayFabServer.State.Entities[EntityRecord.KeyOf(EntityTypes.group, group.Id)];
                groups.Add(new GroupWithRoles
                {
                    Group = Key(EntityTypes.group, group.Id),
                    GroupName = group.Name,
                    ProfileVersion = groupEntity.ProfileVersion,
                    Roles = group.Roles.Where(r => r.Value.Contains(entity.Id)).Select(r => new GroupRole { RoleId = r.Key, RoleName = RoleName(r.Key) }).ToList()
                });
            }
            return new ListMembershipResponse { Groups = groups };
        }

        public static ListMembershipOpportunitiesResponse ListMembershipOpportunities(ListMembershipOpportunitiesRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            var response = new ListMembershipOpportunitiesResponse { Applications = new List<GroupApplication>(), Invitations = new List<GroupInvitation>() };
            foreach (GroupRecord group in PlayFabServer.State.Groups.Values)
            {
                Expire(group);
                DateTime expires;
                if (group.Applications.TryGetValue(entity.Id, out expires))
                {
                    response.Applications.Add(Application(group, entity.Id, expires));
                }
                if (group.Invitations.TryGetValue(entity.Id, out expires))
                {
                    response.Invitations.Add(Invitation(group, entity.Id, expires));
                }
            }
            return response;
        }

        public static ListGroupInvitationsResponse ListGroupInvitations(ListGroupInvitationsRequest request)
        {
            GroupRecord group = Group(request.Group);
            Expire(group);
            return new ListGroupInvitationsResponse { Invitations = group.Invitations.Select(i => Invitation(group, i.Key, i.Value)).ToList() };
        }

        public static ListGroupApplicationsResponse ListGroupApplications(ListGroupApplicationsRequest request)
        {
            GroupRecord group = Group(request.Group);
            Expire(group);
            return new ListGroupApplicationsResponse { Applications = group.Applications.Select(a => Application(group, a.Key, a.Value)).ToList() };
        }

        public static ListGroupMembersResponse ListGroupMembers(ListGroupMembersRequest request)
        {
            GroupRecord group = Group(request.Group);
            return new ListGroupMembersResponse
            {
                Members = group.Roles.Select(r => new EntityMemberRole
                {
                    RoleId = r.Key,
                    RoleName = RoleName(r.Key),
                    Members = r.Value.Select(WithLineage).ToList()
                }).ToList()
            };
        }

        public static EmptyResult RemoveGroupApplication(RemoveGroupApplicationRequest request)
        {
            GroupRecord group = Group(request.Group);
            if (request.Entity == null || !group.Applications.Remove(request.Entity.Id))
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "No application from this entity to the group");
            }
            PlayFabServer.Save();
            return new EmptyResult();
        }

        private static string RoleName(string roleId)
        {
            return roleId == AdminRole ? "Administrators" : roleId == MemberRole ? "Members" : roleId;
        }

        #endregion

        #region Objects

        public static GetObjectsResponse GetObjects(GetObjectsRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            var objects = new Dictionary<string, ObjectResult>();
            foreach (var pair in entity.Objects)
            {
                objects[pair.Key] = new ObjectResult
                {
                    ObjectName = pair.Key,
                    DataObject = pair.Value,
                    EscapedDataObject = request.EscapeObject == true ? PlainJson.Serialize(pair.Value) : null
                };
            }
            return new GetObjectsResponse { Entity = Key(entity.Type, entity.Id), Objects = objects, ProfileVersion = entity.ProfileVersion };
        }

        /// <summary>Sets (or with null removes) one of the entity's objects, as the server-side SetObjects does.</summary>
        public static void SetObject(EntityRecord entity, string name, object value)
        {
            if (value == null)
            {
                entity.Objects.Remove(name);
            }
            else
            {
                entity.Objects[name] = PlainJson.Parse(PlainJson.Serialize(value));
            }
            entity.ProfileVersion++;
        }

        #endregion

        #region Files

        public static GetFilesResponse GetFiles(GetFilesRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            return new GetFilesResponse { Entity = Key(entity.Type, entity.Id), Metadata = Metadata(entity), ProfileVersion = entity.ProfileVersion };
        }

        /// <summary>Begins uploads; refused when the profile moved past request.ProfileVersion or an upload of the file is pending.</summary>
        public static InitiateFileUploadsResponse InitiateFileUploads(InitiateFileUploadsRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            if (request.FileNames == null || request.FileNames.Count == 0)
            {
                throw new ServerError(PlayFabErrorCode.InvalidParams, "FileNames is required");
            }
            if (request.ProfileVersion.HasValue && request.ProfileVersion.Value != entity.ProfileVersion)
            {
                throw new ServerError(PlayFabErrorCode.EntityProfileVersionMismatch,
                    string.Format("Profile version {0} expected, the profile has {1}", request.ProfileVersion.Value, entity.ProfileVersion));
            }
            foreach (string name in request.FileNames)
            {
                if (entity.PendingUploads.ContainsKey(name))
                {
                    throw new ServerError(PlayFabErrorCode.EntityFileOperationPending, "An upload of " + name + " is pending");
                }
            }
            var details = new List<UploadDetails>();
            foreach (string name in request.FileNames)
            {
                string token = Accounts.NewId() + Accounts.NewId();
                entity.PendingUploads[name] = token;
                details.Add(new UploadDetails { FileName = name, UploadUrl = FileStore.UploadUrl(token) });
            }
            PlayFabServer.Save();
            return new InitiateFileUploadsResponse { Entity = Key(entity.Type, entity.Id), ProfileVersion = entity.ProfileVersion, UploadDetails = details };
        }

        public static AbortFileUploadsResponse AbortFileUploads(AbortFileUploadsRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            bool any = false;
            foreach (string name in request.FileNames ?? new List<string>())
            {
                string token;
                if (entity.PendingUploads.TryGetValue(name, out token))
                {
                    entity.PendingUploads.Remove(name);
                    PlayFabServer.State.FileContents.Remove(FileStore.UploadKey(token));
                    any = true;
                }
            }
            if (!any)
            {
                throw new ServerError(PlayFabErrorCode.NoEntityFileOperationPending, "No upload of these files is pending");
            }
            PlayFabServer.Save();
            return new AbortFileUploadsResponse { Entity = Key(entity.Type, entity.Id), ProfileVersion = entity.ProfileVersion };
        }

        /// <summary>Makes the uploaded contents the files' contents; the profile version grows.</summary>
        public static FinalizeFileUploadsResponse FinalizeFileUploads(FinalizeFileUploadsRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            var names = request.FileNames ?? new List<string>();
            foreach (string name in names)
            {
                string token;
                if (!entity.PendingUploads.TryGetValue(name, out token))
                {
                    throw new ServerError(PlayFabErrorCode.NoEntityFileOperationPending, "No upload of " + name + " is pending");
                }
                if (FileStore.Read(FileStore.UploadKey(token)) == null)
                {
                    throw new ServerError(PlayFabErrorCode.FileNotFound, "Nothing was uploaded for " + name);
                }
            }
            foreach (string name in names)
            {
                string token = entity.PendingUploads[name];
                byte[] contents = FileStore.Read(FileStore.UploadKey(token));
                PlayFabServer.State.FileContents.Remove(FileStore.UploadKey(token));
                entity.PendingUploads.Remove(name);
                FileRecord file;
                if (entity.Files.TryGetValue(name, out file))
                {
                    PlayFabServer.State.FileContents.Remove(file.StorageKey);
                }
                file = new FileRecord
                {
                    FileName = name,
                    StorageKey = entity.Type + "-" + entity.Id + "-" + Accounts.NewId(),
                    Checksum = FileStore.Checksum(contents),
                    Size = contents.Length,
                    LastModified = PlayFabServer.Now
                };
                FileStore.Write(file.StorageKey, contents);
                entity.Files[name] = file;
            }
            entity.ProfileVersion++;
            PlayFabServer.Save();
            return new FinalizeFileUploadsResponse { Entity = Key(entity.Type, entity.Id), Metadata = Metadata(entity), ProfileVersion = entity.ProfileVersion };
        }

        public static Dictionary<string, GetFileMetadata> Metadata(EntityRecord entity)
        {
            return entity.Files.Values.ToDictionary(f => f.FileName, f => new GetFileMetadata
            {
                FileName = f.FileName,
                Checksum = f.Checksum,
                Size = f.Size,
                LastModified = f.LastModified,
                DownloadUrl = FileStore.DownloadUrl(f.StorageKey)
            });
        }

        #endregion

        #region Profiles and policies

        public static GetEntityProfileResponse GetProfile(GetEntityProfileRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            return new GetEntityProfileResponse
            {
                Profile = new EntityProfileBody
                {
                    Entity = Key(entity.Type, entity.Id),
                    EntityChain = entity.Type + "!" + entity.Id,
                    Files = entity.Files.Values.ToDictionary(f => f.FileName, f => new EntityProfileFileMetadata
                    {
                        FileName = f.FileName,
                        Checksum = f.Checksum,
                        Size = f.Size,
                        LastModified = f.LastModified
                    }),
                    Objects = new Dictionary<string, object>(entity.Objects),
                    Permissions = new List<EntityPermissionStatement>(entity.Permissions),
                    VersionNumber = entity.ProfileVersion
                }
            };
        }

        public static SetEntityProfilePolicyResponse SetProfilePolicy(SetEntityProfilePolicyRequest request)
        {
            EntityRecord entity = Entity(request.Entity);
            entity.Permissions = request.Statements ?? new List<EntityPermissionStatement>();
            entity.ProfileVersion++;
            PlayFabServer.Save();
            return new SetEntityProfilePolicyResponse { Permissions = new List<EntityPermissionStatement>(entity.Permissions) };
        }

        /// <summary>The title's policy: the stand-in title sets none.</summary>
        public static GetGlobalPolicyResponse GetGlobalPolicy(GetGlobalPolicyRequest request)
        {
            Accounts.Current();
            return new GetGlobalPolicyResponse { Permissions = new List<EntityPermissionStatement>() };
        }

        #endregion
    }
}

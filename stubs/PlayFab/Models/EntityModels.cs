// Stand-in for the PlayFab SDK's PlayFab.EntityModels: entity keys, groups, objects, files and
// profile policies, as far as the clan code uses them.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.EntityModels
{
    public enum EntityTypes
    {
        title,
        master_player_account,
        title_player_account,
        character,
        group,
        service
    }

    public enum EffectType
    {
        Allow,
        Deny
    }

    public class EntityKey
    {
        public string Id;
        public EntityTypes? Type;
        public string TypeString;
    }

    /// <summary>An entity with the entities above it, keyed by their type (e.g. "master_player_account").</summary>
    public class EntityWithLineage
    {
        public EntityKey Key;
        public Dictionary<string, EntityKey> Lineage;
    }

    public class EmptyResult : PlayFabResultCommon
    {
    }

    #region Groups

    public class GroupRole
    {
        public string RoleId;
        public string RoleName;
    }

    public class GroupWithRoles
    {
        public EntityKey Group;
        public string GroupName;
        public int ProfileVersion;
        public List<GroupRole> Roles;
    }

    public class GroupApplication
    {
        public EntityWithLineage Entity;
        public DateTime Expires;
        public EntityKey Group;
    }

    public class GroupInvitation
    {
        public DateTime Expires;
        public EntityKey Group;
        public EntityWithLineage InvitedByEntity;
        public EntityWithLineage InvitedEntity;
        public string RoleId;
    }

    public class EntityMemberRole
    {
        public List<EntityWithLineage> Members;
        public string RoleId;
        public string RoleName;
    }

    public class ListMembershipRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class ListMembershipResponse : PlayFabResultCommon
    {
        public List<GroupWithRoles> Groups;
    }

    public class ListMembershipOpportunitiesRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class ListMembershipOpportunitiesResponse : PlayFabResultCommon
    {
        public List<GroupApplication> Applications;
        public List<GroupInvitation> Invitations;
    }

    public class ListGroupInvitationsRequest : PlayFabRequestCommon
    {
        public EntityKey Group;
    }

    public class ListGroupInvitationsResponse : PlayFabResultCommon
    {
        public List<GroupInvitation> Invitations;
    }

    public class ListGroupApplicationsRequest : PlayFabRequestCommon
    {
        public EntityKey Group;
    }

    public class ListGroupApplicationsResponse : PlayFabResultCommon
    {
        public List<GroupApplication> Applications;
    }

    public class ListGroupMembersRequest : PlayFabRequestCommon
    {
        public EntityKey Group;
    }

    public class ListGroupMembersResponse : PlayFabResultCommon
    {
        public List<EntityMemberRole> Members;
    }

    public class RemoveGroupApplicationRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public EntityKey Group;
    }

    public class ApplyToGroupResponse : PlayFabResultCommon
    {
        public EntityWithLineage Entity;
        public DateTime Expires;
        public EntityKey Group;
    }

    #endregion

    #region Objects

    public class ObjectResult
    {
        public string ObjectName;
        /// <summary>The object as plain JSON values (a JsonObject for an object).</summary>
        public object DataObject;
        public string EscapedDataObject;
    }

    public class GetObjectsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public bool? EscapeObject;
    }

    public class GetObjectsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public Dictionary<string, ObjectResult> Objects;
        public int ProfileVersion;
    }

    #endregion

    #region Files

    /// <summary>Serializable as in the SDK: the game keeps the last chat file (FileData) in its saved data.</summary>
    [Serializable]
    public class GetFileMetadata
    {
        public string Checksum;
        public string DownloadUrl;
        public string FileName;
        public DateTime LastModified;
        public int Size;
    }

    public class EntityProfileFileMetadata
    {
        public string Checksum;
        public string FileName;
        public DateTime LastModified;
        public int Size;
    }

    public class GetFilesRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class GetFilesResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public Dictionary<string, GetFileMetadata> Metadata;
        public int ProfileVersion;
    }

    public class InitiateFileUploadsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<string> FileNames;
        /// <summary>When set, the upload is refused unless the profile still has this version.</summary>
        public int? ProfileVersion;
    }

    public class UploadDetails
    {
        public string FileName;
        public string UploadUrl;
    }

    public class InitiateFileUploadsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public int ProfileVersion;
        public List<UploadDetails> UploadDetails;
    }

    public class AbortFileUploadsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<string> FileNames;
        public int? ProfileVersion;
    }

    public class AbortFileUploadsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public int ProfileVersion;
    }

    public class FinalizeFileUploadsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<string> FileNames;
    }

    public class FinalizeFileUploadsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public Dictionary<string, GetFileMetadata> Metadata;
        public int ProfileVersion;
    }

    #endregion

    #region Profiles and policies

    public class EntityPermissionStatement
    {
        public string Action;
        public string Comment;
        /// <summary>Plain JSON condition, or null.</summary>
        public object Condition;
        public EffectType Effect;
        /// <summary>Who the statement applies to: "*" or a plain JSON object.</summary>
        public object Principal;
        public string Resource;
    }

    public class EntityProfileBody
    {
        public EntityKey Entity;
        public string EntityChain;
        public Dictionary<string, EntityProfileFileMetadata> Files;
        public Dictionary<string, object> Objects;
        public List<EntityPermissionStatement> Permissions;
        public int VersionNumber;
    }

    public class GetEntityProfileRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class GetEntityProfileResponse : PlayFabResultCommon
    {
        public EntityProfileBody Profile;
    }

    public class SetEntityProfilePolicyRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<EntityPermissionStatement> Statements;
    }

    public class SetEntityProfilePolicyResponse : PlayFabResultCommon
    {
        public List<EntityPermissionStatement> Permissions;
    }

    public class GetGlobalPolicyRequest : PlayFabRequestCommon
    {
    }

    public class GetGlobalPolicyResponse : PlayFabResultCommon
    {
        public List<EntityPermissionStatement> Permissions;
    }

    #endregion
}

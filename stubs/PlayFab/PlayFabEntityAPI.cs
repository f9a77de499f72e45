// Stand-in for the PlayFab SDK's PlayFab.PlayFabEntityAPI (the single entity API class of the SDK
// the game was built with): groups, objects, files and profiles, served by the in-process stand-in
// server on the next frame.
using System;
using System.Collections.Generic;
using PlayFab.EntityModels;
using Stubs.PlayFab;

namespace PlayFab
{
    public static class PlayFabEntityAPI
    {
        public static void ListMembership(ListMembershipRequest request, Action<ListMembershipResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Group/ListMembership", request, resultCallback, errorCallback, customData, EntityService.ListMembership);
        }

        public static void ListMembershipOpportunities(ListMembershipOpportunitiesRequest request, Action<ListMembershipOpportunitiesResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Group/ListMembershipOpportunities", request, resultCallback, errorCallback, customData, EntityService.ListMembershipOpportunities);
        }

        public static void ListGroupInvitations(ListGroupInvitationsRequest request, Action<ListGroupInvitationsResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Group/ListGroupInvitations", request, resultCallback, errorCallback, customData, EntityService.ListGroupInvitations);
        }

        public static void ListGroupApplications(ListGroupApplicationsRequest request, Action<ListGroupApplicationsResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Group/ListGroupApplications", request, resultCallback, errorCallback, customData, EntityService.ListGroupApplications);
        }

        public static void ListGroupMembers(ListGroupMembersRequest request, Action<ListGroupMembersResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Group/ListGroupMembers", request, resultCallback, errorCallback, customData, EntityService.ListGroupMembers);
        }

        public static void RemoveGroupApplication(RemoveGroupApplicationRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Group/RemoveGroupApplication", request, resultCallback, errorCallback, customData, EntityService.RemoveGroupApplication);
        }

        public static void GetObjects(GetObjectsRequest request, Action<GetObjectsResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Object/GetObjects", request, resultCallback, errorCallback, customData, EntityService.GetObjects);
        }

        public static void GetProfile(GetEntityProfileRequest request, Action<GetEntityProfileResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Profile/GetProfile", request, resultCallback, errorCallback, customData, EntityService.GetProfile);
        }

        public static void SetProfilePolicy(SetEntityProfilePolicyRequest request, Action<SetEntityProfilePolicyResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Profile/SetProfilePolicy", request, resultCallback, errorCallback, customData, EntityService.SetProfilePolicy);
        }

        public static void GetGlobalPolicy(GetGlobalPolicyRequest request, Action<GetGlobalPolicyResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Profile/GetGlobalPolicy", request, resultCallback, errorCallback, customData, EntityService.GetGlobalPolicy);
        }

        public static void GetFiles(GetFilesRequest request, Action<GetFilesResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/File/GetFiles", request, resultCallback, errorCallback, customData, EntityService.GetFiles);
        }

        public static void InitiateFileUploads(InitiateFileUploadsRequest request, Action<InitiateFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/File/InitiateFileUploads", request, resultCallback, errorCallback, customData, EntityService.InitiateFileUploads);
        }

        public static void AbortFileUploads(AbortFileUploadsRequest request, Action<AbortFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/File/AbortFileUploads", request, resultCallback, errorCallback, customData, EntityService.AbortFileUploads);
        }

        public static void FinalizeFileUploads(FinalizeFileUploadsRequest request, Action<FinalizeFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/File/FinalizeFileUploads", request, resultCallback, errorCallback, customData, EntityService.FinalizeFileUploads);
        }
    }
}

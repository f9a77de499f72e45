// Stand-in for the PlayFab SDK's PlayFab.PlayFabClientAPI: each call goes to the in-process
// stand-in server (Stubs.PlayFab) and answers through its callbacks on the next frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using Stubs.PlayFab;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>True once a login has succeeded in this run of the app.</summary>
        public static bool IsClientLoggedIn()
        {
            return PlayFabServer.SessionTicket != null;
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/LoginWithAndroidDeviceID", request, resultCallback, errorCallback, customData, ClientService.LoginWithAndroidDeviceID);
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetPlayerCombinedInfo", request, resultCallback, errorCallback, customData, ClientService.GetPlayerCombinedInfo);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetUserInventory", request, resultCallback, errorCallback, customData, ClientService.GetUserInventory);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetCatalogItems", request, resultCallback, errorCallback, customData, ClientService.GetCatalogItems);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/PurchaseItem", request, resultCallback, errorCallback, customData, ClientService.PurchaseItem);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/ValidateGooglePlayPurchase", request, resultCallback, errorCallback, customData, ClientService.ValidateGooglePlayPurchase);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetTitleData", request, resultCallback, errorCallback, customData, ClientService.GetTitleData);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetUserData", request, resultCallback, errorCallback, customData, ClientService.GetUserData);
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetUserReadOnlyData", request, resultCallback, errorCallback, customData, ClientService.GetUserReadOnlyData);
        }

        public static void GetUserPublisherData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetUserPublisherData", request, resultCallback, errorCallback, customData, ClientService.GetUserPublisherData);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/UpdateUserData", request, resultCallback, errorCallback, customData, ClientService.UpdateUserData);
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetPlayerProfile", request, resultCallback, errorCallback, customData, ClientService.GetPlayerProfile);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/UpdateUserTitleDisplayName", request, resultCallback, errorCallback, customData, ClientService.UpdateUserTitleDisplayName);
        }

        public static void GetPlayerSegments(GetPlayerSegmentsRequest request, Action<GetPlayerSegmentsResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetPlayerSegments", request, resultCallback, errorCallback, customData, ClientService.GetPlayerSegments);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetPlayerStatistics", request, resultCallback, errorCallback, customData, ClientService.GetPlayerStatistics);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/UpdatePlayerStatistics", request, resultCallback, errorCallback, customData, ClientService.UpdatePlayerStatistics);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetLeaderboard", request, resultCallback, errorCallback, customData, ClientService.GetLeaderboard);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/GetLeaderboardAroundPlayer", request, resultCallback, errorCallback, customData, ClientService.GetLeaderboardAroundPlayer);
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/WritePlayerEvent", request, resultCallback, errorCallback, customData, ClientService.WritePlayerEvent);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/LinkCustomID", request, resultCallback, errorCallback, customData, ClientService.LinkCustomID);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/LinkFacebookAccount", request, resultCallback, errorCallback, customData, ClientService.LinkFacebookAccount);
        }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/AndroidDevicePushNotificationRegistration", request, resultCallback, errorCallback, customData, ClientService.AndroidDevicePushNotificationRegistration);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Transport.Send("/Client/ExecuteCloudScript", request, resultCallback, errorCallback, customData, CloudScript.Execute);
        }

        /// <summary>
        /// Runs a cloud function; before the callback runs, FunctionResult is turned into a TOut
        /// (through its JSON form).
        /// </summary>
        public static void ExecuteCloudScript<TOut>(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            ExecuteCloudScript(request, result =>
            {
                result.FunctionResult = PlainJson.Convert(result.FunctionResult, typeof(TOut));
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
            }, errorCallback, customData, extraHeaders);
        }
    }
}

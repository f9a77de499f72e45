// Stand-in for the PlayFab SDK's PlayFab.PlayFabError and PlayFab.PlayFabErrorCode: the error an API
// call reports instead of its result.
using System.Collections.Generic;
using System.Text;

namespace PlayFab
{
    /// <summary>
    /// Error codes the game names. The numbers are the ones PlayfabManager.OnApiError casts for
    /// the same cases (its other revision names them), so the named and numbered labels match;
    /// the entity file codes are numbers of this stand-in.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown = 1,
        ConnectionError = 2,
        JsonParseError = 3,
        Success = 0,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        AccountAlreadyLinked = 1011,
        LinkedAccountAlreadyClaimed = 1012,
        FailedByPaymentProvider = 1015,
        InvalidReceipt = 1021,
        GameNotFound = 1024,
        BuildNotFound = 1032,
        InvalidDeveloper = 1035,
        TitleNotActivated = 1042,
        ItemNotFound = 1047,
        NameNotAvailable = 1058,
        InsufficientFunds = 1059,
        BodyTooLarge = 1068,
        NotAuthenticated = 1074,
        BuildPackageDoesNotExist = 1085,
        NotAuthorized = 1089,
        UnableToConnectToDatabase = 1101,
        InternalServerError = 1110,
        DatabaseThroughputExceeded = 1113,
        ServiceUnavailable = 1123,
        VersionNotFound = 1124,
        DAULimitExceeded = 1129,
        APIRequestLimitExceeded = 1130,
        BuildNotAvailable = 1132,
        ContentQuotaExceeded = 1137,
        CloudScriptNotFound = 1138,
        JavascriptException = 1139,
        KeyLengthExceeded = 1145,
        DataLengthExceeded = 1146,
        TooManyKeys = 1147,
        TotalDataSizeExceeded = 1186,
        APIClientRequestRateLimitExceeded = 1199,
        InvalidJSONContent = 1200,
        InvalidDropTable = 1201,
        StatisticCountLimitExceeded = 1203,
        StatisticVersionIncrementRateExceeded = 1204,
        CloudScriptExecutionTimeLimitExceeded = 1206,
        CloudScriptFunctionArgumentSizeExceeded = 1208,
        CloudScriptAPIRequestCountExceeded = 1209,
        CloudScriptHTTPRequestError = 1211,
        OverLimit = 1214,
        CatalogNotConfigured = 1218,
        GameServerBuildSizeLimitExceeded = 1227,
        GameServerBuildCountLimitExceeded = 1228,
        VirtualCurrencyCountLimitExceeded = 1229,
        TitleNewsItemCountLimitExceeded = 1231,
        GameServerHostCountLimitExceeded = 1247,
        PlayerTagCountLimitExceeded = 1248,
        LimitNotAnUpgradeOption = 1259,
        DataUpdateRateExceeded = 1287,
        APIRequestsDisabledForTitle = 1295,
        EntityProfileVersionMismatch = 1301,
        EntityFileOperationPending = 1302,
        NoEntityFileOperationPending = 1303,
        FileNotFound = 1304
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public override string ToString()
        {
            return GenerateErrorReport();
        }

        /// <summary>The endpoint and message, then each detail line.</summary>
        public string GenerateErrorReport()
        {
            var sb = new StringBuilder();
            if (ApiEndpoint != null)
            {
                sb.Append(ApiEndpoint).Append(": ");
            }
            sb.Append(ErrorMessage);
            if (ErrorDetails != null)
            {
                foreach (var pair in ErrorDetails)
                {
                    foreach (var line in pair.Value)
                    {
                        sb.Append("\n").Append(pair.Key).Append(": ").Append(line);
                    }
                }
            }
            return sb.ToString();
        }
    }
}

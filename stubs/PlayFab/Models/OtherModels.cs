// Stand-in for the PlayFab SDK's PlayFab.AuthenticationModels and PlayFab.CloudScriptModels. The
// game imports both namespaces but calls nothing in them; each holds the one request type that
// lets the imports resolve.
using PlayFab.SharedModels;

namespace PlayFab.AuthenticationModels
{
    /// <summary>Asks for an entity token (not served by the stand-in server).</summary>
    public class GetEntityTokenRequest : PlayFabRequestCommon
    {
        public PlayFab.EntityModels.EntityKey Entity;
    }
}

namespace PlayFab.CloudScriptModels
{
    /// <summary>Runs a cloud function for an entity (not served by the stand-in server).</summary>
    public class ExecuteEntityCloudScriptRequest : PlayFabRequestCommon
    {
        public PlayFab.EntityModels.EntityKey Entity;
        public string FunctionName;
        public object FunctionParameter;
    }
}

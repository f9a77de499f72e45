// Stand-in for the PlayFab SDK's PlayFab.SharedModels: the common bases of requests and results.
namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
        /// <summary>The request this result answers.</summary>
        public PlayFabRequestCommon Request;

        /// <summary>The customData the call was given.</summary>
        public object CustomData;
    }
}

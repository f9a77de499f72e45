// Stand-in for the PlayFab SDK's PlayFab.PlayFabException: thrown at once (not reported through the
// error callback) when an API call cannot be sent at all, such as a call that needs a session
// before the client has logged in.
using System;

namespace PlayFab
{
    public enum PlayFabExceptionCode
    {
        DeveloperKeyNotSet,
        EntityTokenNotSet,
        NotLoggedIn,
        TitleNotSet
    }

    public class PlayFabException : Exception
    {
        public PlayFabExceptionCode Code;

        public PlayFabException(PlayFabExceptionCode code, string message) : base(message)
        {
            Code = code;
        }
    }
}

// Stand-in internals (not a PlayFab API): an error the stand-in server answers a call with.
using System;
using PlayFab;

namespace Stubs.PlayFab
{
    /// <summary>Thrown by a server handler to answer the call with a PlayFabError.</summary>
    public class ServerError : Exception
    {
        public ServerError(PlayFabErrorCode code, string message, int httpCode = 400) : base(message)
        {
            Code = code;
            HttpCode = httpCode;
        }

        public PlayFabErrorCode Code { get; private set; }

        public int HttpCode { get; private set; }

        public PlayFabError ToError(string endpoint)
        {
            return new PlayFabError
            {
                ApiEndpoint = endpoint,
                HttpCode = HttpCode,
                HttpStatus = HttpCode == 400 ? "BadRequest" : HttpCode == 401 ? "Unauthorized" : HttpCode == 404 ? "NotFound" : "ServiceUnavailable",
                Error = Code,
                ErrorMessage = Message
            };
        }
    }
}

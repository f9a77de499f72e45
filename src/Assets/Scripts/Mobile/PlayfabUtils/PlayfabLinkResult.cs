/*
 * How an attempt to link the server account to another login (Facebook) ended.
 */
namespace Assets.Scripts.Mobile.PlayfabUtils
{
    public enum PlayfabLinkResult
    {
        /// <summary>The other login is not signed in, so there is nothing to link.</summary>
        NotLogedInLinkAccount,
        /// <summary>The other login is already linked to a different server account.</summary>
        LinkAccountAlreadyLinked,
        /// <summary>The server account is already linked to another login of that kind.</summary>
        PlayfabAccountAlreadyLinked,
        Error,
        SuccessfullyLinked
    }
}

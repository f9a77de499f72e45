/*
 * The ways a player can log in to the server account, and their saved string form.
 */
namespace Assets.Scripts.Mobile.PlayfabUtils
{
    public enum PlayfabLoginType
    {
        NoLogin,
        Facebook
    }

    public static class PlayfabLoginTypeUtils
    {
        public static string ToStringID(this PlayfabLoginType loginType)
        {
            return loginType.ToString();
        }
    }
}

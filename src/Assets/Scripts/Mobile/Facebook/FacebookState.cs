/*
 * Where the Facebook sign-in stands. FacebookManager compares states by order, so the members stay
 * in lifecycle order.
 */
namespace Assets.Scripts.Mobile.Facebook
{
    public enum FacebookState
    {
        Uninitialized,
        Initializing,
        Initialized,
        LoggingIn,
        LoggedIn
    }
}

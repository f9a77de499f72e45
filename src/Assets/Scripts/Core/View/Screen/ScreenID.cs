/*
 * Screens named in data (e.g. where an offer returns after a purchase). The names equal the screen
 * IDs in ScreenIDs; Undefined stands for no screen.
 */
namespace Assets.Scripts.Core.View.Screen
{
    public enum ScreenID
    {
        Undefined,
        Main,
        Album,
        Campaign,
        Powers,
        Stadium
    }
}

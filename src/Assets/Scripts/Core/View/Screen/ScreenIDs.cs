/*
 * The IDs screens are opened by. Each ID names the screen prefab under Resources/Screens/; the IDs
 * that have a ScreenID value are spelled like it.
 */
namespace Assets.Scripts.Core.View.Screen
{
    public static class ScreenIDs
    {
        public const string MAIN_SCREEN = "Main";
        public const string ALBUM_SCREEN = "Album";
        public const string CAMPAIGN_SCREEN = "Campaign";
        public const string STADIUM_SCREEN = "Stadium";
        public const string CHAMPIONSHIP_SCREEN = "Championship";
        public const string TOURNAMENT_SCREEN = "Tournament";
        public const string FRIENDS_SCREEN = "Clans";
        public const string LEVEL_SCREEN = "Level";
        public const string MULTIPLAYER_SCREEN = "Multiplayer";
        public const string REWARDS_SCREEN = "Rewards";
    }
}

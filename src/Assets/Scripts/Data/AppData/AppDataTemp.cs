/*
 * Application values that last only while the game runs: the after-match ads the player may still
 * skip, earned by watching rewarded videos.
 */
namespace Assets.Scripts.Data.AppData
{
    public class AppDataTemp
    {
        public int SkipAd;
    }
}

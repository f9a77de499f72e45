/*
 * The root object of the running game. It lives across scene loads and holds the managers the
 * launch scene hands over (RegisterScreenAndWindowManagers), so any code reaches them as
 * Game.ScreenMgr, Game.WindowMgr, Game.WindowExt and Game.DailyRewardsMgr. Version gives the
 * build's version text.
 */
using Assets.Scripts.Mobile;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Utils;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class Game : Singleton<Game>
    {
        public static ScreenManager ScreenMgr { get; private set; }
        public static WindowManager WindowMgr { get; private set; }
        public static WindowExtensions WindowExt { get; private set; }
        public static DailyRewardsManager DailyRewardsMgr { get; private set; }

        protected Game()
        {
        }

        public void RegisterScreenManager(ScreenManager screenManager)
        {
            ScreenMgr = screenManager;
        }

        public void RegisterWindowManager(WindowManager windowManager)
        {
            WindowMgr = windowManager;
        }

        public void RegisterWindowExtensions(WindowExtensions windowExtensions)
        {
            WindowExt = windowExtensions;
        }

        public void RegisterDailyRewardsManager(DailyRewardsManager dailyRewardsManager)
        {
            DailyRewardsMgr = dailyRewardsManager;
        }

        /// <summary>
        /// The version of the running build.
        /// </summary>
        public static class Version
        {
            public static string GetString()
            {
                return Application.version;
            }
        }
    }
}

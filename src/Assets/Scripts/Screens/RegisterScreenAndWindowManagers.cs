/*
 * Hands managers placed in the scene to the Game singleton when the scene wakes. The screen and
 * daily rewards managers are moved under Game's transform, all four managers are registered, and
 * then this component removes itself. Game.Instance must exist before this Awake runs.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Mobile;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Screens
{
    public class RegisterScreenAndWindowManagers : MonoBehaviour
    {
        public ScreenManager ScreenManager;
        public WindowManager WindowManager;
        public WindowExtensions WindowExtensions;
        public DailyRewardsManager DailyRewardsManager;

        private void Awake()
        {
            ScreenManager.transform.SetParent(Game.Instance.transform);
            DailyRewardsManager.transform.SetParent(Game.Instance.transform);
            Game.Instance.RegisterScreenManager(ScreenManager);
            Game.Instance.RegisterWindowManager(WindowManager);
            Game.Instance.RegisterWindowExtensions(WindowExtensions);
            Game.Instance.RegisterDailyRewardsManager(DailyRewardsManager);
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }
}

/*
 * The credits window the settings window opens: it shows its texts until its close button is
 * pressed.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.View.Window;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class CreditsWindowController : WindowControllerExtended
    {
        public Button CloseButton;

        protected internal override void InitializeWindow()
        {
            base.InitializeWindow();

            CloseButton.onClick.AddListener(OnCloseClick);
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            FirebaseManager.LogNewScreen(WindowID.Credits, FirebaseManager.PuppetScreenClass.Menu);
        }

        private void OnCloseClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow();
        }
    }
}

/*
 * The controls window the settings windows open: one button per touch-controls preset of the
 * Level screen, each named after the preset's ID. A choice is saved as the application data's
 * control type, which the Level screen's touch controls follow, and closes the window.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.View.Window;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class ControlsWindowController : WindowControllerExtended
    {
        /// <summary>
        /// The buttons' object names are the IDs of the Level screen's ControlsPresets.
        /// </summary>
        public Button[] PresetButtons;

        protected internal override void InitializeWindow()
        {
            base.InitializeWindow();

            foreach (Button button in PresetButtons)
            {
                string presetID = button.name;
                button.onClick.AddListener(() => OnPresetClick(presetID));
            }
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            FirebaseManager.LogNewScreen(WindowID.Controls, FirebaseManager.PuppetScreenClass.Menu);
        }

        private void OnPresetClick(string presetID)
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            GlobalData.ApplicationData.ControlType = presetID;
            GlobalData.ApplicationDS.Save();
            CloseWindow();
        }
    }
}

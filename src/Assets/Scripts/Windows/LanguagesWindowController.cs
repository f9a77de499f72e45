/*
 * The language window the settings windows open: one button per language, each named after the
 * I2 language it chooses. A choice becomes I2's current language and closes the window.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.View.Window;
using I2.Loc;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class LanguagesWindowController : WindowControllerExtended
    {
        /// <summary>
        /// The buttons' object names are the I2 language names (e.g. "English").
        /// </summary>
        public Button[] LanguageButtons;

        protected internal override void InitializeWindow()
        {
            base.InitializeWindow();

            foreach (Button button in LanguageButtons)
            {
                string language = button.name;
                button.onClick.AddListener(() => OnLanguageClick(language));
            }
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            FirebaseManager.LogNewScreen(WindowID.Languages, FirebaseManager.PuppetScreenClass.Menu);
        }

        private void OnLanguageClick(string language)
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            LocalizationManager.CurrentLanguage = language;
            CloseWindow();
        }
    }
}

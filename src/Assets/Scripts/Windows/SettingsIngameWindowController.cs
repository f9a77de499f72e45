/*
 * Runs the in-match settings window, whose buttons open the surrender confirmation, language and
 * controls windows. Button listeners are attached in ShowWindow and detached in HideWindow, not on
 * enable. A boolean context marks tutorial mode. In that mode the surrender button gets the
 * skip-tutorial label and the skip-tutorial confirmation setup is used. A confirmed result closes
 * this window with "surrender" as its result.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia;
using DorlaVia.Adverts;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class SettingsIngameWindowController : WindowControllerExtended
	{
        //-----------------------------------------------------------------------

	    [Header("Surrender")]
        public Button SurrenderButton;
        /// <summary>
        /// Confirmation setup used outside the tutorial. SkipTutorialConfirmationSetup replaces it
        /// in tutorial mode.
        /// </summary>
        public ConfirmationWindowSetup SurrenderConfirmationSetup;
        //-----------------------------------------------------------------------

        [Header("Language")]
        public Button LanguageButton;

        [Header("Controls")]
        public Button ControlsButton;

        //-----------------------------------------------------------------------
        [Header("Tutorial terms")]
        public I2TermSelector SkipTutorialBtnTerm;
        public ConfirmationWindowSetup SkipTutorialConfirmationSetup;

        private bool _isTutorial;

        protected internal override void ShowWindow()
        {
            base.ShowWindow();

            if (SurrenderButton != null)
            {
                SurrenderButton.onClick.AddListener(OnSurrenderClick);
            }

            if (LanguageButton != null)
            {
                LanguageButton.onClick.AddListener(OnLanguageClick);
            }

            if (ControlsButton != null)
            {
                ControlsButton.onClick.AddListener(OnControlsClick);
            }
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();

            if (SurrenderButton != null)
            {
                SurrenderButton.onClick.RemoveListener(OnSurrenderClick);
            }

            if (LanguageButton != null)
            {
                LanguageButton.onClick.RemoveListener(OnLanguageClick);
            }

            if (ControlsButton != null)
            {
                ControlsButton.onClick.RemoveListener(OnControlsClick);
            }
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            // The context must be a boxed bool. A null context throws on unboxing, and any other
            // type throws InvalidCastException.
            _isTutorial = (bool) context;

            if (_isTutorial && SurrenderButton != null)
            {
                // Only the first Localize component found under the surrender button gets the
                // skip-tutorial term.
                SurrenderButton.GetComponentInChildren<Localize>().Term = SkipTutorialBtnTerm.Term;
            }
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            
            FirebaseManager.LogNewScreen(WindowID.SettingsIngame.ToString(), FirebaseManager.PuppetScreenClass.Menu);
        }

        private void OnSurrenderClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Both confirmation setups report back to the same OnSurrenderResult callback.
            if (_isTutorial) WindowMgr.OpenWindow(WindowID.Confirmation, this, SkipTutorialConfirmationSetup, OnSurrenderResult);
            else
                WindowMgr.OpenWindow(WindowID.Confirmation, this, SurrenderConfirmationSetup, OnSurrenderResult);
        }

        private void OnLanguageClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Singleton<DorlaVia.View.Window.WindowManager>.Instance.OpenWindow(WindowID.Languages, GetOpenedWindowDetail());
        }

        private void OnControlsClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Singleton<DorlaVia.View.Window.WindowManager>.Instance.OpenWindow(WindowID.Controls, GetOpenedWindowDetail());
        }

        private void OnSurrenderResult(WindowReturnData windowReturnData)
        {
            // The confirmation window's Result must be a boxed bool. If it is false, this window
            // stays open.
            bool surrender = (bool) windowReturnData.Result;

            if (surrender)
            {
                CloseWindow("surrender");
            }
            else
            {
                // Do nothing
            }
        }
    }
}

/*
 * Opens the leagues window from a button while the component is enabled. A flag ignores further
 * clicks until the window's close callback clears it.
 */
using Assets.Scripts.Data;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class LeaguesWindowButton : MonoBehaviour
    {
        public Button Button;
        private bool _buttonClicked;
        
        public void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }
        }

        public void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
        }

        private void OnClicked()
        {
            // The flag is set after OpenWindow, and only OnWindowClosedCallback resets it.
            if (!_buttonClicked)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                Singleton<WindowManager>.Instance.OpenWindow(WindowID.Leagues, WindowManager.GetParentWindowDetail(gameObject), null, OnWindowClosedCallback);
                _buttonClicked = true;
            }
        }
        
        public void OnWindowClosedCallback(WindowReturnData windowReturnData)
        {
            _buttonClicked = false;
        }
    }
}

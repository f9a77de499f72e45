/*
 * Opens the match history window from a button and asks PlayfabManager for history data on enable
 * and again on each click. A flag blocks further clicks until the window's close callback clears
 * it, so only one window opens at a time. The MainScreenController is handed to the window as its
 * parent controller.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Screens.MainScreen;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class HistoryboardButton : MonoBehaviour
    {
        public Button Button;
        public MainScreenController parentController;
        private bool _buttonClicked;
        
        public void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }

            // With no PlayfabManager instance, the signal hookup and the request are both skipped.
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnHistoryboardLoaded.AddListener(UpdateVisual);
                Singleton<PlayfabManager>.Instance.GetHistoryboard();
            }
        }

        public void OnDisable() {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }

            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnHistoryboardLoaded.RemoveListener(UpdateVisual);
            }
        }
        
        void UpdateVisual()
        {

        }

        private void OnClicked()
        {
            // _buttonClicked stays true until OnWindowClosedCallback runs, so clicks while the
            // window is open do nothing.
            if (!_buttonClicked)
            {
                Singleton<PlayfabManager>.Instance.GetHistoryboard();
                
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                Singleton<WindowManager>.Instance.OpenWindow(WindowID.MatchHistory, WindowManager.GetParentWindowDetail(gameObject), parentController, OnWindowClosedCallback);
                _buttonClicked = true;
            }
        }

        public void OnWindowClosedCallback(WindowReturnData windowReturnData)
        {
            _buttonClicked = false;
        }


    }
}

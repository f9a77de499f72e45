/*
 * Button that reports a login type to the window it sits in. On click it finds the parent window
 * and sends it the choose-login game event with this button's LoginType.
 */
using Assets.Scripts.Mobile;
using DorlaVia.View.Window;
using Assets.Scripts.Mobile.PlayfabUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.PlayfabWindows
{
    [RequireComponent(typeof(Button))]
    public class PlayfabLoginTypeButton : MonoBehaviour
    {
        public PlayfabLoginType LoginType;

        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
            // The listener lives from Awake to OnDestroy, matching the button's own lifetime.
            _button.onClick.AddListener(OnClicked);
        }

        private void OnDestroy()
        {
            _button.onClick.RemoveListener(OnClicked);
            _button = null;
        }

        private void OnClicked()
        {
            WindowDetail windowDetail = WindowManager.GetParentWindowDetail(gameObject);
            // If the button isn't inside a managed window, the click does nothing.
            if (windowDetail != null)
            {
                windowDetail.WindowController.SendGameEvent(PlayfabChooseLoginWindowController.PlayfabChooseLoginEvent, false, LoginType);
            }
        }
    }
}

/*
 * A button that opens the window with the given ID, over the window it sits in (on the root when
 * it sits in none): the main screen's settings button, the settings window's Facebook button.
 */
using Assets.Scripts.Data;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class OpenWindowButton : MonoBehaviour
    {
        public Button Button;
        public string WindowID;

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
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            Singleton<WindowManager>.Instance.OpenWindow(WindowID, WindowManager.GetParentWindowDetail(gameObject));
        }
    }
}

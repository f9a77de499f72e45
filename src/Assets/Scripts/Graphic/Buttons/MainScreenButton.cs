/*
 * Button that returns to the main screen. The listener is added when the window view is shown and
 * removed when it is hidden, so Button must be assigned before the view is shown.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using DorlaVia.View.Window.Behaviour;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class MainScreenButton : AWindowBehaviour
    {
        public Button Button;
        
        protected internal override void OnShowView(DorlaVia.View.Behaviour.BaseParentViewBehaviour parentView) {
            base.OnShowView(parentView);
            Button.onClick.AddListener(OnClicked);
        }

        protected internal override void OnHideView(DorlaVia.View.Behaviour.BaseParentViewBehaviour parentView) {
            base.OnHideView(parentView);
            Button.onClick.RemoveListener(OnClicked);
        }

        private void OnClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // The screen changes only when another screen is current; the click sound plays either
            // way.
            if (ScreenMgr.CurrentScreenID != ScreenIDs.MAIN_SCREEN)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            }
        }
    }
}

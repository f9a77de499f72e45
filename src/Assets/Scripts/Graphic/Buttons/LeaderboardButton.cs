/*
 * Shows the player's leaderboard position and whether it moved up or down since the last known
 * position, and opens the leaderboard window on click. The display is refreshed on enable and
 * whenever the player leaderboard signals it has loaded. A click flag prevents opening a second
 * window until the close callback resets it.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.UI;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class LeaderboardButton : MonoBehaviour
    {
        public Button Button;
        public ValueDisplay Position;
        public ValueDisplay PositionUpdateUp;
        public ValueDisplay PositionUpdateDown;
        private bool _buttonClicked;
        
        public void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }

            // The refresh comes before subscribing, so cached values show immediately instead of
            // waiting for the next load.
            UpdateVisual();

            if (Singleton<PlayfabManager>.Instance)
            {
                Leaderboards.Instance.Player.SignalOnLoaded.AddListener(UpdateVisual);
            }
        }

        public void OnDisable() {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }

            if (Singleton<PlayfabManager>.Instance)
            {
                Leaderboards.Instance.Player.SignalOnLoaded.RemoveListener(UpdateVisual);
            }
        }
        
        void UpdateVisual()
        {
            if (Position)
            {
                Position.UpdateAmountText(Singleton<PlayfabManager>.Instance.PlayerPosition);
            }

            // Only the direction is shown: the absolute difference is used just to test for zero.
            // Both indicators must be assigned for this block to run.
            if (PositionUpdateUp && PositionUpdateDown)
            {
                int positionUpdate = Singleton<PlayfabManager>.Instance.PlayerPosition -
                                     Singleton<PlayfabManager>.Instance.LastPlayerPosition;
                int positionUpdateAbs = Mathf.Abs(positionUpdate);

                // A LastPlayerPosition of -1, or no change, hides both indicators. Otherwise a
                // drop in the number, for example from 12 to 8 (difference -4), shows Up, and a
                // rise shows Down.
                if (Singleton<PlayfabManager>.Instance.LastPlayerPosition != -1 && positionUpdateAbs != 0)
                {
                    if (positionUpdate < 0)
                    {
                        PositionUpdateDown.gameObject.SetActive(false);
                        PositionUpdateUp.gameObject.SetActive(true);
                    }
                    else
                    {
                        PositionUpdateUp.gameObject.SetActive(false);
                        PositionUpdateDown.gameObject.SetActive(true);
                    }
                }
                else
                {
                    PositionUpdateUp.gameObject.SetActive(false);
                    PositionUpdateDown.gameObject.SetActive(false);
                }
            }
        }
        
        private void OnClicked()
        {
            // The window opens with no parent controller, and the flag blocks repeat clicks until
            // the window closes.
            if (!_buttonClicked)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                Singleton<WindowManager>.Instance.OpenWindow(WindowID.Leaderboard, WindowManager.GetParentWindowDetail(gameObject), null, OnWindowClosedCallback);
                _buttonClicked = true;
            }
        }

        public void OnWindowClosedCallback(WindowReturnData windowReturnData)
        {
            _buttonClicked = false;
        }
    }
}

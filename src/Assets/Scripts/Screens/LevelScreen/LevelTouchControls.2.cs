/*
 * Lays out the level's on-screen touch buttons from the controls preset whose ID matches the
 * application's control type. It applies the current type when enabled and re-applies whenever the
 * control-type signal fires while enabled.
 */
using Assets.Scripts.Core;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.LevelScreen.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelTouchControls : MonoBehaviour {
        public PlayerController PlayerController;
        public PointerDownListener LeftButton;
        public PointerDownListener RightButton;
        public PointerDownListener JumpButton;
        public PointerDownListener KickButton;
        public PointerDownListener AbilityButton;

        public ControlsPreset[] Presets;
        
        void OnEnable()
        {
            
            SetPreset(ApplicationData.ControlType);
            ApplicationData.SignalOnControlTypeChange.AddListener(SetPreset);
        }

        void OnDisable()
        {
            // Unsubscribing here keeps a disabled object from re-laying out its buttons when the
            // control type changes.
            ApplicationData.SignalOnControlTypeChange.RemoveListener(SetPreset);
        }

        /// <summary>
        /// Presets are searched in array order and only the first with a matching ID is loaded. If
        /// none matches, the buttons keep their current layout.
        /// </summary>
        public void SetPreset(string chosenPreset) {
            foreach (ControlsPreset preset in Presets) {
                if (preset.ID == chosenPreset) {

                    // The five rects are passed in the fixed order left, right, jump, kick,
                    // ability.
                    preset.LoadControls(LeftButton.GetComponent<RectTransform>(),
                        RightButton.GetComponent<RectTransform>(),
                        JumpButton.GetComponent<RectTransform>(),
                        KickButton.GetComponent<RectTransform>(),
                        AbilityButton.GetComponent<RectTransform>()
                        );
                    break;
                }
            }
        }
    }
}

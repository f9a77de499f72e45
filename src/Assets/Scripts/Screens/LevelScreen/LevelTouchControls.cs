/*
 * Arranges the touch buttons by the chosen control preset and gates two buttons behind a win
 * count. On enable it applies the current control type and subscribes to later changes. On disable
 * it unsubscribes, so the preset follows setting changes only while the object is active.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.LevelScreen.Controls;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelTouchControls : MonoBehaviour
    {
        public PointerDownListener LeftButton;
        public PointerDownListener RightButton;
        public PointerDownListener JumpButton;
        public PointerDownListener KickButton;
        public PointerDownListener KickHighButton;
        public PointerDownListener KickLowButton;
        public PointerDownListener AbilityButton;

        public ControlsPreset[] Presets;

        void OnEnable()
        {
            SetPreset(GlobalData.ApplicationData.ControlType);
            // The current preset is applied first, so the layout is correct even if no change
            // signal ever fires.
            GlobalData.ApplicationData.SignalOnControlTypeChange.AddListener(SetPreset);

            if (AbilityButton != null)
            {
                // The comparison is strict: with a threshold of 3, the ability button is hidden at
                // 3 wins and shown at 4. Visibility is only checked on enable.
                AbilityButton.gameObject.SetActive(GlobalData.StatsData.MatchesWonTotal >
                                                   GlobalData.ApplicationDataLoaded.SuperpowerFromMatches);
            }

            if (KickLowButton != null)
            {
                KickLowButton.gameObject.SetActive(GlobalData.StatsData.MatchesWonTotal >
                                                   GlobalData.ApplicationDataLoaded.ShowLowKickFromMatches);
            }
        }

        void OnDisable()
        {
            GlobalData.ApplicationData.SignalOnControlTypeChange.RemoveListener(SetPreset);
        }

        public void SetPreset(string chosenPreset)
        {
            // The first preset whose ID matches is used. If none matches, the buttons keep their
            // current layout.
            foreach (var preset in Presets)
            {
                if (preset.ID == chosenPreset)
                {
                    // Left, Right, Jump and Ability must be linked. The three kick buttons are
                    // optional and passed as null when missing.
                    preset.LoadControls(LeftButton.GetComponent<RectTransform>(),
                                        RightButton.GetComponent<RectTransform>(),
                                        JumpButton.GetComponent<RectTransform>(), 
                                        KickButton == null ? null : KickButton.GetComponent<RectTransform>(), 
                                        KickHighButton == null ? null : KickHighButton.GetComponent<RectTransform>(),
                                        KickLowButton == null ? null : KickLowButton.GetComponent<RectTransform>(),
                                    AbilityButton.GetComponent<RectTransform>());

                    break;
                }
            }

        }
    }
}

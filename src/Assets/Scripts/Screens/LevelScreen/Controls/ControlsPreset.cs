using System;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Controls
{
    /// <summary>
    /// A layout of the touch buttons, chosen by its ID (the application data's control type).
    /// </summary>
    [Serializable]
    public class ControlsPreset
    {
        public string ID;
        public Vector2 LeftPosition;
        public Vector2 RightPosition;
        public Vector2 JumpPosition;
        public Vector2 KickPosition;
        public Vector2 KickHighPosition;
        public Vector2 KickLowPosition;
        public Vector2 AbilityPosition;

        /// <summary>
        /// Places each button at this preset's position; a null button is skipped.
        /// </summary>
        public void LoadControls(RectTransform left, RectTransform right, RectTransform jump, RectTransform kick,
            RectTransform kickHigh, RectTransform kickLow, RectTransform ability)
        {
            Place(left, LeftPosition);
            Place(right, RightPosition);
            Place(jump, JumpPosition);
            Place(kick, KickPosition);
            Place(kickHigh, KickHighPosition);
            Place(kickLow, KickLowPosition);
            Place(ability, AbilityPosition);
        }

        private static void Place(RectTransform button, Vector2 position)
        {
            if (button != null)
            {
                button.anchoredPosition = position;
            }
        }
    }
}

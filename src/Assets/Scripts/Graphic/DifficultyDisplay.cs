/*
 * Shows one of three difficulty levels by swapping the icon and background sprites, setting the
 * visible star count and switching the localized label term. The int overload maps star counts 1
 * to 3 onto the enum and forwards to the enum overload, which does all the work. Each referenced
 * part is optional: a null reference is skipped, so the rest of the display still updates.
 */
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic {
    public class DifficultyDisplay : MonoBehaviour {
        public enum DifficultyType {
            Easy,
            Normal,
            Hard,
        }

        /// <summary>
        /// Source of the label terms: its Localize term is overwritten with the Easy, Normal or
        /// Hard term.
        /// </summary>
        public DifficultyLocalization DifficultyLocalization;
        public StarsController StarsController;
        public Image Icon;
        public Image Background;
        
        [Header("Icons")]
        public Sprite EasyIcon;
        public Sprite NormalIcon;
        public Sprite HardIcon;

        [Header("Background")]
        public Sprite EasyBkg;
        public Sprite NormalBkg;
        public Sprite HardBkg;


        /// <summary>
        /// Takes a star count: 1 gives Easy, 2 Normal and 3 Hard. Any other value, such as 0 or 4,
        /// matches no case and leaves the display as it was.
        /// </summary>
        public void SetDificulty(int starsLevel) {
            switch(starsLevel) {
                case 1:
                    SetDificulty(DifficultyType.Easy);
                    break;
                case 2:
                    SetDificulty(DifficultyType.Normal);
                    break;
                case 3:
                    SetDificulty(DifficultyType.Hard);
                    break;
            }
        }

        /// <summary>
        /// Every branch sets the same four parts, so each call fully replaces the previous level's
        /// icon, background, stars and label. The star count shown matches the level's position:
        /// Easy 1, Normal 2, Hard 3.
        /// </summary>
        public void SetDificulty(DifficultyType difficulty) {
            switch (difficulty) {
                case DifficultyType.Easy:
                    if (Icon != null) {
                        Icon.sprite = EasyIcon;
                    }

                    if (Background != null) {
                        Background.sprite = EasyBkg;
                    }

                    if (StarsController != null) {
                        StarsController.SetVisibleStars(1);
                    }

                    if (DifficultyLocalization != null) {
                        // The label text comes from copying the preset Easy term into the live
                        // Localize term, not from a literal string.
                        DifficultyLocalization.Localize.Term = DifficultyLocalization.Easy.Term;
                    }
                    break;
                case DifficultyType.Normal:
                    if (Icon != null) {
                        Icon.sprite = NormalIcon;
                    }

                    if (Background != null) {
                        Background.sprite = NormalBkg;
                    }

                    if (StarsController != null) {
                        StarsController.SetVisibleStars(2);
                    }

                    if (DifficultyLocalization != null) {
                        DifficultyLocalization.Localize.Term = DifficultyLocalization.Normal.Term;
                    }
                    break;
                case DifficultyType.Hard:
                    if (Icon != null) {
                        Icon.sprite = HardIcon;
                    }

                    if (Background != null) {
                        Background.sprite = HardBkg;
                    }

                    if (StarsController != null) {
                        StarsController.SetVisibleStars(3);
                    }

                    if (DifficultyLocalization != null) {
                        DifficultyLocalization.Localize.Term = DifficultyLocalization.Hard.Term;
                    }
                    break;
            }
        }


    }
}

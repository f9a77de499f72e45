/*
 * Holds the inspector references that the card controller fills in: root transform, rarity
 * background, avatar, progress bar, rarity animator, name and power text.
 */
using Assets.Scripts.Graphic.LeveledCards.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class SimpleCardView : MonoBehaviour
    {
        public RectTransform RootTransform;
        public Image CardBackground;
        public PlayerAvatarController AvatarController;
        public CardProgressBar ProgressBar;
        public Animator RarityAnimator;

        public TextMeshProUGUI CardName;

        public TextMeshProUGUI PowerNumberText;
    }
}

/*
 * Holds the scene references a RewardedCardController fills for a character reward card; most are
 * null-checked there and may be left unassigned, but AvatarController must always be set.
 */
using I2.Loc;
using Assets.Scripts.Graphic.LeveledCards.Player;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class RewardedCardView : MonoBehaviour
    {
        public Image CardBackground;

        public PlayerAvatarController AvatarController;
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI RewardedCardCount;
        public Image CardCountRibbonImage;
        public GameObject RibbonNew;
        public GameObject CardCountIcon;
        public GameObject BackgroundGlow;
        public Animator Animator;

        public TextMeshProUGUI PowerNumberText;
        public TextMeshProUGUI RarityText;
        public Localize RarityTextLocalize;

        [Space(5)] public Button InfoButton;
        public CardProgressBar ProgressBar;
    }
}

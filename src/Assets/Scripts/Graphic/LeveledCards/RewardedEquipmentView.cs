/*
 * Holds the scene references a RewardedEquipmentController fills; HatDisplay and AccessoryDisplay
 * must both be assigned because every update toggles them, while most other fields are
 * null-checked.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class RewardedEquipmentView : MonoBehaviour
    {
        public Image CardBackground;
        public Image HatDisplay;
        public Image AccessoryDisplay;
        public TextMeshProUGUI RewardedCardCount;
        public Image CardCountRibbonImage;
        public GameObject RibbonNew;
        public GameObject CardCountIcon;
        public GameObject BackgroundGlow;
        public Animator Animator;

        public Image BonusStatIcon;
        public Localize BonusStatNameText;
        public TextMeshProUGUI BonusStatNumberText;
        public TextMeshProUGUI RarityText;
        public Localize RarityTextLocalize;

        [Space(5)] public Button InfoButton;
        public CardProgressBar ProgressBar;
    }
}

/*
 * Holds the perk-specific scene references that PerkCardController fills and toggles: duration and
 * owned-count texts, the clicked marker, swap, upgrade and shop buttons, the price display and the
 * upgrade animator.
 */
using Assets.Scripts.Graphic.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class PerkCardView : CardView {
        [Header("Perk / Power")]
        public TextMeshProUGUI EffectDurationText;
        public GameObject OwnedCountGO;
        public TextMeshProUGUI OwnedCountText;
        public GameObject ClickedGO;
        public Button SwapButton;
        public Button UpgradeButton;
        public Button ShopButton;
        public PerkUpgradeButtonDisplay UpgradeButtonDisplay;
        public Animator UpgradeAnim;
    }
}

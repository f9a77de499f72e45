/*
 * Holds the editor-assigned references a card tile is drawn from: background, avatar, name,
 * collection progress bar, selection and rarity effects, ability display and level text. It also
 * holds one object for each card state: selected, new, ready to unlock, not found and locked. It
 * has no logic of its own; controllers such as the hat card controller fill these fields.
 */
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using DG.Tweening;
using DorlaVia.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardView : SingleButtonViewBehaviour
    {
        public Image CardBackground; //  this has to be plugged in via the editor
        public PlayerAvatarController AvatarController; // this has to be plugged in via the editor
        public TextMeshProUGUI Name;
        public CardProgressBar ProgressBar;
        public GameObject Selector;
        public Image ShadowImage;
        public Animator RarityAnimator;
        public GameObject Shining;
        public GameObject LegendaryShine;
        public CardAbilityInfoDisplay ActiveAbility;

        [Header( "Level" )]
        public GameObject LevelTextGO;
        public TextMeshProUGUI LevelNumText;

        [Header( "Selected state" )]
        public Image SelectedStateGO;

        [Header( "New state" )]
        public GameObject NewGO;

        [Header( "Unlockable state" )]
        public GameObject ReadyToUnlockGO;

        [Header( "Pre-unlock state" )]
        public GameObject NotFoundGO;

        [Header( "Locked state" )]
        public GameObject LockGO;
        /// <summary>
        /// The hat card controller writes the level a locked card opens from here and shows this
        /// text only while the card is locked.
        /// </summary>
        public TextMeshProUGUI OpenFromCmp;
    }
}

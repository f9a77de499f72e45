/*
 * Manages one album team slot. In swap mode it reports taps to the parent AlbumTeamController, and
 * when given a new card it selects that card globally, shows it and plays a short shine. In swap
 * mode, an occupied slot listens to its card view's click in place of the card's usual click,
 * while an empty slot enables its own button; DisableForChange restores both. If no card is
 * selected globally at start, the slot fills itself with the first owned card that is not the
 * selected character, searching from the lowest rarity up.
 */
using System.Collections;
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Team;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumTeamSlot : TeamSlot
    {
        [Space(5f)]
        public QualityAdditionController QualityAddition;

        public Button SlotButton;

        public Image Selector;

        public GameObject HintText;

        public GameObject ShineObject;

        public GameObject LockedSlot;

        public TextMeshProUGUI UnlockText;

        public RectMask2D RectMask;

        /// <summary>
        /// Found once in Awake among the parents; if it is null, taps in swap mode are not
        /// reported.
        /// </summary>
        private AlbumTeamController _teamController;
        private Animator _shineAnimator;


        private void Awake()
        {
            _teamController = GetComponentInParent<AlbumTeamController>();

            if (_teamController == null)
            {
                Debug.LogError("Album Team Controller cannot be found!");
            }

            if (ShineObject != null)
            {
                // Passing true includes inactive children, which the hidden shine object needs;
                // the search covers the whole slot, not only ShineObject.
                _shineAnimator = GetComponentInChildren<Animator>(true);

                if (_shineAnimator == null)
                {
                    Debug.LogError("Card shine animator cannot be found!");
                }
            }
        }

        private void Update()
        {
        }

        private void CheckInitValue(CharacterCardID gloabalySeted)
        {
            // Only an undefined global selection triggers the automatic fill.
            if (gloabalySeted == CharacterCardID.Undefined)
            {
                AddRandomCardToSlot();
            }
        }

        private void AddRandomCardToSlot()
        {
            var sequenceID = CharacterCardID.Undefined;
            // Rarer cards are tried only when no suitable card exists at a lower rarity.
            var rarities = new[]
            {
                RarityTag.Common,
                RarityTag.Rare,
                RarityTag.Epic,
                RarityTag.Legendary
            };

            for (int j = 0; rarities.Length > j; j++)
            {
                var commonCards = Objects.LeveledCards.CardUtils.GetCardOwnedWithRarity(rarities[j]);

                // Stops at the first owned card that is not the selected character; for example,
                // with owned commons A (selected) and B, B is chosen.
                for (int i = 0; i < commonCards.Length && sequenceID == CharacterCardID.Undefined; i++)
                {
                    if (!IsInTeam(commonCards[i]))
                    {
                        sequenceID = commonCards[i];
                    }
                }

                // If this rarity gave no card, the next rarity is tried; if no rarity gives one,
                // the slot is left unchanged.
                if (sequenceID != CharacterCardID.Undefined)
                {
                    SetNewCard(sequenceID);
                    UpdateStacks();
                    return;
                }
            }
        }

        private void UpdateStacks()
        {
            // Stacks are refreshed only when the active scene is the album screen; Unity's bool
            // conversion also treats a destroyed controller as absent.
            var screen = ScreenMgr.ActiveSceneController as AlbumScreenController;
            if (screen)
            {
                for (int i = 0; i < screen.CardStacks.Count; i++)
                {
                    screen.CardStacks[i].UpdateCardsState();
                }
            }
        }

        /// <summary>
        /// Checks only against the globally selected character, not the cards in other slots.
        /// </summary>
        private bool IsInTeam(CharacterCardID LinkedCardID)
        {
            if (CampaignGlobalData.SelectedCharacter != null && CampaignGlobalData.SelectedCharacter.CardID == LinkedCardID)
            {
                return true;
            }
            return false;
        }

        public override void InitializeSlot()
        {
            var globalySeted = CampaignGlobalData.SelectedCharacter;

            CheckInitValue(globalySeted.CardID);

            SetCard(globalySeted.CardID);
        }

        /// <summary>
        /// The quality difference goes to the slot's QualityAddition label, where zero hides the
        /// label.
        /// </summary>
        public void EnableForChange(int qualityDifference)
        {
            if (Occupied)
            {
                if (AttachedPlayerCard.View != null)
                {
                    AttachedPlayerCard.View.OnClickEvent += SlotCardChanged;
                    AttachedPlayerCard.DeattachClickEvent(); //To avoid triggering of event twice
                    AttachedPlayerCard.View.Selector.SetActive(true);
                }
            }
            else
            {
                if (SlotButton != null)
                {
                    SlotButton.interactable = true;
                    SlotButton.onClick.AddListener(SlotCardChanged);
                    Selector.gameObject.SetActive(true);
                }
            }

            if (QualityAddition != null)
            {
                QualityAddition.gameObject.SetActive(true);
                QualityAddition.SetAddition(qualityDifference);
            }
        }

        /// <summary>
        /// Undoes both branches of EnableForChange whichever one ran, and also hides the difference
        /// label and any visible hint.
        /// </summary>
        public void DisableForChange()
        {
            if (AttachedPlayerCard.View != null)
            {
                AttachedPlayerCard.View.OnClickEvent -= SlotCardChanged;
                AttachedPlayerCard.AttachClickEvent();
                AttachedPlayerCard.View.Selector.SetActive(false);
            }

            if (SlotButton != null)
            {
                SlotButton.interactable = false;
                SlotButton.onClick.RemoveListener(SlotCardChanged);
                Selector.gameObject.SetActive(false);
            }

            if (QualityAddition != null)
            {
                QualityAddition.gameObject.SetActive(false);
            }

            if (HintText != null && HintText.activeSelf)
            {
                HintText.SetActive(false);
            }
        }

        public void SetNewCard(CharacterCardID newID)
        {
            Objects.LeveledCards.CardUtils.SelectCard(newID); // Must be here!

            SetCard(newID);

            if (ShineObject != null)
            {
                ShineObject.SetActive(true);
                // The shine stays on for the length of the animator's current layer-0 state, read
                // at the moment the shine starts.
                StartCoroutine(DeactivateAfterTime(_shineAnimator.GetCurrentAnimatorStateInfo(0).length));
            }
        }

        public void ShowHintText()
        {
            if (HintText)
            {
                HintText.SetActive(true);
            }
        }

        private void SlotCardChanged()
        {
            if (_teamController)
            {
                // Sends this slot's position and current card so the listener knows which slot to
                // swap and what it held.
                _teamController.SignalOnTeamChanged.Dispatch(Position, AttachedPlayerCard.LinkedCardID);
            }
        }

        private IEnumerator DeactivateAfterTime(float time)
        {
            yield return new WaitForSeconds(time);

            ShineObject.SetActive(false);
        }
    }
}

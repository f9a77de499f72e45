/*
 * Shows the pre-match window for a campaign level: the stars already earned, what each of the
 * three stars needs, the opponent card, the level number and the energy cost. Starting a match
 * goes ahead if the player has enough energy and opens a single energy offer if not. OpenForLevel
 * must run first, because it stores the level settings that StartMatch and the card icons read.
 * Close clears those settings, so StartMatch does nothing until the window is opened again.
 * Opening and closing set the Animator's Open bool.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class BeforeCampaignWindow : MonoBehaviour
    {
        /// <summary>
        /// Star display i is shown when i is less than the number of stars earned.
        /// </summary>
        public GameObject[] StarDisplays = new GameObject[3];

        /// <summary>
        /// Only the first icon gets a real opponent card; the rest are cleared.
        /// </summary>
        public CardIconDisplay[] OpponentCardIcons = new CardIconDisplay[8];

        public StarRequirementDisplay FirstStarRequirementDisplay;

        public StarRequirementDisplay SecondStarRequirementDisplay;

        public StarRequirementDisplay ThirdStarRequirementDisplay;
        
        public TextMeshProUGUI LevelNumber;

        public GameObject FrameHard;

        private CampaignLevelSettings _currentLvlSettings;

        public TextMeshProUGUI EnergyCostText;

        public Button StartMatchButton;

        public Button CloseButton;

        public Animator Animator;

        /// <summary>
        /// The hash is computed once per instance, so SetBool does not hash the string on every
        /// call.
        /// </summary>
        private readonly int _animatorHashOpen = Animator.StringToHash("Open");

        private void OnEnable()
        {
            if (StartMatchButton != null)
            {
                StartMatchButton.onClick.AddListener(StartMatch);
            }
            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(Close);
            }
        }

        private void OnDisable()
        {
            if (StartMatchButton != null)
            {
                StartMatchButton.onClick.RemoveListener(StartMatch);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(Close);
            }
        }

        public void OpenForLevel(CampaignLevelSettings lvlSettings)
        {
            _currentLvlSettings = lvlSettings;

            var season = SoccerCampaignsManager.Instance.GetSoccerSeason(lvlSettings.SeasonID);
            var match = season.GetSoccerSeasonMatch(lvlSettings.MatchID);

            // Stars counted at the current difficulty decide both the star icons and which
            // requirements show as met.
            int numbOfEarnedFlags = match.GetNumberOfUnlockedStarsAtCurrentDifficulty();
            SetStars(numbOfEarnedFlags);
            SetRequirementDisplays(season.MatchStarsPreset, numbOfEarnedFlags);

            if (LevelNumber)
            {
                LevelNumber.text = match.LevelNumber.ToString();
            }

            if (FrameHard)
            {
                // The hard frame is shown only for this one match ID.
                FrameHard.SetActive(lvlSettings.MatchID == "_cmat5");
            }

            if (EnergyCostText)
            {
                EnergyCostText.text = lvlSettings.EnergyCost.ToString();
            }

            SetCardIcons();

            gameObject.SetActive(true);
            Animator.SetBool(_animatorHashOpen, true);
        }

        public void StartMatch()
        {
            // Returns without doing anything if the window was never opened or has been closed.
            if (_currentLvlSettings == null)
            {
                return;
            }

            // Energy is spent locally and its display refreshed before the window hides and the
            // match starts.
            if (Currency.Instance.HasEnoughCurrency(CurrencyID.Energy, _currentLvlSettings.EnergyCost))
            {
                Currency.Instance.SpendCurrencyLocal(CurrencyID.Energy, _currentLvlSettings.EnergyCost);
                Currency.Instance.RefreshDisplayValue(CurrencyID.Energy);

                gameObject.SetActive(false);
                SoccerCampaignsManager.Instance.StartMatch(_currentLvlSettings);
            }
            else
            {
                // The offer is for the amount that would refill energy to the maximum; for
                // example, a maximum of 30 while holding 4 gives an offer of 26.
                var detail = new CurrencyAmount(CurrencyID.Energy, ApplicationDataLoaded.MaxEnergyPoints - Currency.Instance.GetCurrency(CurrencyID.Energy));

                WindowMgr.OpenWindowOnRoot(WindowID.SingleOffer, detail);
            }
        }

        public void Close()
        {
            _currentLvlSettings = null;
            // Only clears the animator flag; the window object itself stays active.
            Animator.SetBool(_animatorHashOpen, false);
        }

        private void SetStars(int stars)
        {
            for (int i = 0; i < StarDisplays.Length; i++)
            {
                StarDisplays[i].SetActive(i < stars);
            }
        }

        private void SetCardIcons()
        {
            // The array holds a single opponent card, so with eight icons, icon 0 shows the
            // opponent and icons 1 to 7 are set to Undefined with level -1.
            LevelCardSetup[] opponentCards = new[] { _currentLvlSettings.OpponentCard };

            for (int i = 0; i < OpponentCardIcons.Length; i++)
            {
                if (i < opponentCards.Length)
                {
                    OpponentCardIcons[i].Initialize(opponentCards[i].CharacterSettings.CardID, opponentCards[i].CharacterSettings.CardLvl, 0);
                }
                else
                {
                    OpponentCardIcons[i].Initialize(CharacterCardID.Undefined, -1, 0);
                }
            }
        }

        private void SetRequirementDisplays(MatchStarsPreset matchStarsPreset, int unlockedStars)
        {
            if (FirstStarRequirementDisplay != null)
            {
                // The first star always means a win, carries no value and counts as met once at
                // least one star has been earned.
                FirstStarRequirementDisplay.Setup(StarRequirement.Requirement.Win, null, unlockedStars >= 1);
            }

            // A null preset shows only the win star and hides the other two; with a preset, the
            // second and third show their type and value and count as met at 2 and 3 stars.
            if (matchStarsPreset != null)
            {
                //Second star
                var star = matchStarsPreset.Requrement1;

                if (SecondStarRequirementDisplay != null)
                {
                    SecondStarRequirementDisplay.gameObject.SetActive(true);
                    SecondStarRequirementDisplay.Setup(star.RequirementType, star.RequirementValue.ToString(), unlockedStars >= 2);
                }

                star = matchStarsPreset.Requrement2;

                if (ThirdStarRequirementDisplay != null)
                {
                    ThirdStarRequirementDisplay.gameObject.SetActive(true);
                    ThirdStarRequirementDisplay.Setup(star.RequirementType, star.RequirementValue.ToString(), unlockedStars >= 3);
                }
            }
            else
            {
                if (SecondStarRequirementDisplay != null)
                {
                    SecondStarRequirementDisplay.gameObject.SetActive(false);
                }

                if (ThirdStarRequirementDisplay != null)
                {
                    ThirdStarRequirementDisplay.gameObject.SetActive(false);
                }
            }
        }
    }
}

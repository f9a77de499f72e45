/*
 * Pre-match popup for one campaign level. OpenForLevel stores the level settings and looks up the
 * season and match to count the stars earned at the current difficulty. It then fills the star
 * icons, requirement rows, level number, hard frame, energy cost and opponent icons, activates the
 * object and sets the animator's Open flag. StartMatch spends the energy cost and hands the stored
 * settings to the campaign manager, or opens an energy offer when funds are short. Close clears
 * the settings and drops the Open flag.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class BeforeCampaignWindow : MonoBehaviour
    {
        public StarRequirementDisplay FirstStarRequirementDisplay;
        public StarRequirementDisplay SecondStarRequirementDisplay;
        public StarRequirementDisplay ThirdStarRequirementDisplay;

        public TextMeshProUGUI LevelNumber;
        public GameObject FrameHard;
        public GameObject[] StarDisplays = new GameObject[3];

        public CardIconDisplay[] OpponentCardIcons = new CardIconDisplay[8];

        /// <summary>
        /// Set by OpenForLevel and cleared by Close; StartMatch does nothing while it is null, so a
        /// click after closing starts no match.
        /// </summary>
        private CampaignLevelSettings _currentLvlSettings;

        #region Field requiered for fast-match functionality
        public TextMeshProUGUI EnergyCostText;
        #endregion
        #region Fields requiering re-attachment to control button functionality
        public Button StartMatchButton;
        public Button CloseButton;

        public Animator Animator;
        private readonly int _animatorHashOpen = Animator.StringToHash("Open");

        #endregion


        /// <summary>
        /// Paired with OnDisable so the button callbacks exist only while the window is active and
        /// are not added twice across re-enables.
        /// </summary>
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

            var soccerSeason = SoccerCampaignsManager.Instance.GetSoccerSeason(lvlSettings.SeasonID);
            var soccerMatch = soccerSeason.GetSoccerSeasonMatch(lvlSettings.MatchID);
            var stars = soccerMatch.GetNumberOfUnlockedStarsAtCurrentDifficulty();

            SetStars(stars);

            SetRequirementDisplays(soccerSeason.MatchStarsPreset, stars);

            if (LevelNumber)
            {
                LevelNumber.text = soccerMatch.LevelNumber.ToString();
            }
            if (FrameHard)
            {
                // The hard frame is shown only for the one match whose ID equals this literal;
                // every other match hides it.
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
            if (_currentLvlSettings != null)
            {
                if (Currency.Instance.HasEnoughCurrency(CurrencyID.Energy, _currentLvlSettings.EnergyCost))
                {
                    // The cost is deducted and the energy display refreshed before the window is
                    // hidden and the match is started.
                    Currency.Instance.SpendCurrencyLocal(CurrencyID.Energy,
                                                         _currentLvlSettings.EnergyCost);
                    Currency.Instance.RefreshDisplayValue(CurrencyID.Energy);
					gameObject.SetActive(false);
					SoccerCampaignsManager.Instance.StartMatch(_currentLvlSettings);
                }
                else
                {
                    // The offered amount tops energy up to the maximum: with a maximum of 30 and 4
                    // on hand, the offer is for 26 energy.
                    WindowMgr.OpenWindowOnRoot(DorlaVia.View.Window.WindowID.SingleOffer, new CurrencyAmount(CurrencyID.Energy, GlobalData.ApplicationDataLoaded.MaxEnergyPoints - Currency.Instance.GetCurrency(CurrencyID.Energy)), null, null);
                }
            }

        }

        public void Close()
        {
            _currentLvlSettings = null;
            Animator.SetBool(_animatorHashOpen, false);
        }

        private void SetStars(int stars)
        {
            for (int i = 0; i < StarDisplays.Length; i++)
            {
                // With 2 stars, indices 0 and 1 are shown and index 2 is hidden.
                StarDisplays[i].SetActive(i < stars);
            }
        }

        private void SetCardIcons()
        {
            // The list holds exactly one opponent card, so only icon 0 shows a real card.
            var opponents = new LevelCardSetup[] { _currentLvlSettings.OpponentCard };

            for (int i = 0; i < OpponentCardIcons.Length; i++)
            {
                if (i < opponents.Length)
                {
                    OpponentCardIcons[i].Initialize(opponents[i].CharacterSettings.CardID,
                                                    opponents[i].CharacterSettings.CardLvl);
                }
                else
                {
                    // Every icon past the opponent list gets CharacterCardID.Undefined and level
                    // -1; with eight icons that is indices 1 to 7.
                    OpponentCardIcons[i].Initialize(CharacterCardID.Undefined, -1);
                }
            }
        }

        private void SetRequirementDisplays(MatchStarsPreset matchStarsPreset, int unlockedStars)
        {
            if (FirstStarRequirementDisplay != null)
            {
                // The first star always means a win and has no value text; it counts as earned
                // once at least one star is unlocked.
                FirstStarRequirementDisplay.Setup(StarRequirement.Requirement.Win, null, unlockedStars >= 1);
            }

            // Without a stars preset, only the win requirement is shown and the second and third
            // rows are hidden.
            if (matchStarsPreset != null)
            {
                StarRequirement starRequirement2 = matchStarsPreset.Requrement1;

                if (SecondStarRequirementDisplay != null)
                {
                    SecondStarRequirementDisplay.gameObject.SetActive(true);
                    // Requrement1 feeds the second star and Requrement2 the third. Each row is
                    // marked earned when the unlocked count reaches its star number: with 2 stars
                    // the second row is marked but not the third.
                    SecondStarRequirementDisplay.Setup(starRequirement2.RequirementType, starRequirement2.RequirementValue.ToString(), unlockedStars >= 2);
                }

                StarRequirement starRequirement3 = matchStarsPreset.Requrement2;

                if (ThirdStarRequirementDisplay != null)
                {
                    ThirdStarRequirementDisplay.gameObject.SetActive(true);
                    ThirdStarRequirementDisplay.Setup(starRequirement3.RequirementType, starRequirement3.RequirementValue.ToString(), unlockedStars >= 3);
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

/*
 * Lets the player page through all leagues with left and right arrows, showing each in
 * LeagueInfoDisplay and marking leagues past the last unlocked one as locked. PrepareToOpenWindow
 * builds one card list per league and opens on the last unlocked league. ShowWindow and HideWindow
 * add and remove the button listeners as a pair. Every change of league goes through
 * SetLeagueInfoDisplay followed by UpdateArrowsState.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.View.Window;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;

namespace Assets.Scripts.Windows.Leagues
{
    public class LeaguesWindowController : WindowControllerExtended
    {
        public Button CloseButton;
        public Button ButtonLeft;
        public Button ButtonRight;

        public GameObject LockedGO;

        public LeagueInfoDisplay LeagueInfoDisplay;

        /// <summary>
        /// Index into _seasons of the league shown; only SetLeagueInfoDisplay changes it.
        /// </summary>
        private int _selectedSeasonIndex;
        private int _lastUnlockedSeason;
        
        private List<ASeason> _seasons;
        /// <summary>
        /// One list per league, at the same index as _seasons, handed to LeagueInfoDisplay each
        /// time that league is shown.
        /// </summary>
        private List<List<CharacterCardDefinition>> _cardLists;

        protected override internal void ShowWindow()
        {
            base.ShowWindow();

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseButtonClicked);
            }

            if (ButtonLeft != null)
            {
                ButtonLeft.onClick.AddListener(OnLeftArrowPush);
            }

            if (ButtonRight != null)
            {
                ButtonRight.onClick.AddListener(OnRightArrowPush);
            }
        }

        protected override internal void HideWindow()
        {
            base.HideWindow();

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
            }

            if (ButtonLeft != null)
            {
                ButtonLeft.onClick.RemoveListener(OnLeftArrowPush);
            }

            if (ButtonRight != null)
            {
                ButtonRight.onClick.RemoveListener(OnRightArrowPush);
            }
        }

        protected override internal void PrepareToOpenWindow(object context)
        {
            _seasons = MultiplayerLeaguesManager.Instance.Seasons;

            _cardLists = new List<List<CharacterCardDefinition>>(_seasons.Count); //to avoid re-creating
            for (int i = 0; i < _seasons.Count; i++)
            {
                _cardLists.Add(new List<CharacterCardDefinition>());
            }

            // Index of the last unlocked league; leagues above it show the locked overlay.
            _lastUnlockedSeason = MultiplayerLeaguesManager.Instance.GetSeasonIndex(MultiplayerLeaguesManager.Instance.GetLastUnlockedSeasonID());

            SetLeagueInfoDisplay(_lastUnlockedSeason);

            UpdateArrowsState();
        }

        protected override internal void OnWindowOpened()
        {
            // Logs the screen view to Firebase Analytics each time the window opens.
            FirebaseManager.LogNewScreen(WindowID.Leagues, FirebaseManager.PuppetScreenClass.Menu);
        }

        private void OnLeftArrowPush()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Indices are bounds-checked here as well as by disabling the arrows.
            if (_selectedSeasonIndex > 0)
            {
                SetLeagueInfoDisplay(_selectedSeasonIndex - 1);
                UpdateArrowsState();
            }
        }

        private void OnRightArrowPush()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            if (_selectedSeasonIndex < _seasons.Count - 1)
            {
                SetLeagueInfoDisplay(_selectedSeasonIndex + 1);
                UpdateArrowsState();
            }
        }

        private void UpdateArrowsState()
        {
            // Left is off at the first league and right at the last; with one league both are off.
            ButtonLeft.interactable = _selectedSeasonIndex != 0;
            ButtonRight.interactable = _selectedSeasonIndex < _seasons.Count - 1;
        }

        private void SetLeagueInfoDisplay(int newIndex)
        {
            _selectedSeasonIndex = newIndex;

            LeagueInfoDisplay.UpdateFromSeason(_seasons[_selectedSeasonIndex], _cardLists[_selectedSeasonIndex]);

            if (LockedGO != null)
            {
                //Locked if the season index is higher than the last unlocked one
                LockedGO.SetActive(!(_selectedSeasonIndex <= _lastUnlockedSeason));
            }
        }

        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }
    }
}

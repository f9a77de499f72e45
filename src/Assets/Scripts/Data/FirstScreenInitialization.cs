/*
 * Picks and opens the first screen when its scene starts. It starts the music and marks
 * AlbumTutorial4 done when AlbumTutorial3 is already done. It then uses FirstRunInitialScreen for
 * players with no multiplayer win and InitialScreen for everyone else. Tutorial and CurrentMatch
 * start a match through MultiplayerLeaguesManager, while the other choices switch screens through
 * ScreenMgr.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Core;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class FirstScreenInitialization : MonoBehaviour
    {
        [Header("Tutorial")]
        public LevelGraphicPreset TutorialGraphicPreset;

        [Header("ScreenIDs")]
        public ScreenType FirstRunInitialScreen = ScreenType.CurrentMatch;
        public ScreenType InitialScreen = ScreenType.Campaign;

        public enum ScreenType
        {
            Tutorial,
            CurrentMatch,
            Album,
            Rewards,
            Campaign
        }

        private void Start()
        {
            SoundManager.SetCrossDuration(0);
            SoundManager.Play(SoundModel.Instance.Music);

            if (GlobalData.HintsData.AlbumTutorial3Played && !GlobalData.HintsData.AlbumTutorial4Played)
            {
                // TutorialCompleted sets the flag by reflection from this exact property name and
                // reports it to PlayFab, so the string must match the HintsSO property.
                GlobalData.HintsData.TutorialCompleted(
                    new List<string>
                    {
                        "AlbumTutorial4Played"
                    }
                );
            }

            var initialScreen = InitialScreen;
            // With zero wins, as on a fresh save, the first-run choice applies, and after one win
            // InitialScreen takes over.
            if (GlobalData.StatsData.MatchesWonMultiplayer < 1)
            {
                initialScreen = FirstRunInitialScreen;
            }

            // Sets the initial screen accordingly
            switch (initialScreen)
            {
                case ScreenType.Tutorial:
                    MultiplayerLeaguesManager.Instance.StartTutorialMatch();
                    break;

                case ScreenType.CurrentMatch:
                    MultiplayerLeaguesManager.Instance.StartMatch();
                    break;
                case ScreenType.Album:
                    ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
                    break;
                case ScreenType.Rewards:
                    ScreenMgr.ChangeScreen(ScreenIDs.REWARDS_SCREEN);
                    break;
                case ScreenType.Campaign:
                    ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
                    break;
                default:
                    // This is reached only for an integer cast to ScreenType outside the five
                    // named values.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

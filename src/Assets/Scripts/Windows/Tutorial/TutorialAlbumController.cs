/*
 * Walks the player through upgrading the default tutorial card, and starts only while the first
 * album step is unplayed and that card is level 1 and ready to upgrade. Each step opens the
 * tutorial overlay over one control. The overlay's close callback presses that control itself and
 * subscribes to the screen or window signal that fires the next step. Every such handler removes
 * itself when it runs, so each step happens once. Completion flags go to HintsData, and any caught
 * exception goes to HandleException, which marks every tutorial as played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Utils.Firebase;
using DG.Tweening;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialAlbumController : TutorialController
    {
        /// <summary>
        /// Overlay tasks for the steps: step 1 uses AlbumTutorial1, the upgrade button
        /// AlbumTutorial3, the continue button AlbumTutorial4 and the leaderboard step
        /// AlbumTutorial5.
        /// </summary>
        public TutorialTask AlbumTutorial1;
        public TutorialTask AlbumTutorial2;
        public TutorialTask AlbumTutorial3;
        public TutorialTask AlbumTutorial4;
        public TutorialTask AlbumTutorial5;

        /// <summary>
        /// Returns true only when step 1 was actually launched, and false when the step already
        /// played or the card doesn't qualify.
        /// </summary>
        public bool StartAlbumTutorial()
        {
            if (!GlobalData.HintsData.AlbumTutorial1Played)
            {
                var tutorialCharacterCard = CharacterCard.GetCachedCard(CardIDUtils.DefaultTutorial);
                var data = tutorialCharacterCard.Data;
                // The level must be exactly 1, so a level-2 card returns false even when it is
                // ready to upgrade.
                if (data.Level == 1 && CardUpgradeConstants.IsReadyToUpgrade(tutorialCharacterCard))
                {
                    AlbumTutorialStep1();
                    return true;
                }
            }
            return false;
        }

        private void AlbumTutorialStep1()
        {
            try
            {
                // A null task skips the step quietly, before anything is logged; the played check
                // stops a repeat once the callback has set the flag.
                if (AlbumTutorial1 == null || GlobalData.HintsData.AlbumTutorial1Played)
                {
                    return;
                }
                // Logged before the navigation bar lookup, so a failure below is recorded as this
                // start followed by TutCrashed.
                FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._4_1_playerUpgStart);
                var navBar = FindObjectOfType<NavigationBarController>();
                ShowTutorialHole(AlbumTutorial1, new List<GameObject> { navBar.AlbumButton.gameObject }, AlbumTutorialStep1Callback);
            }
            catch (NullReferenceException e)
            {
                HandleException(e, "NullReferenceException");
            }
            catch (InvalidCastException e)
            {
                HandleException(e, "InvalidCastException");
            }
        }

        private void AlbumTutorialStep1Callback(WindowReturnData windowReturnData)
        {
            try
            {
                // The flags are set before the button press, so re-entering StartAlbumTutorial
                // during the chain returns false.
                GlobalData.HintsData.AlbumTutorial1Played = true;
                GlobalData.HintsData.AlbumTutorial1Running = false;
                // Subscribed before the click so that the screen change the click causes reaches
                // AlbumTutorialStep2.
                ScreenMgr.OnScreenChangedSignal.AddListener(AlbumTutorialStep2);
                var navBar = FindObjectOfType<NavigationBarController>();
                // Runs the album button's own click handlers, which take the player into the album
                // as if they had pressed it.
                navBar.AlbumButton.onClick.Invoke();
            }
            catch (NullReferenceException e)
            {
                HandleException(e, "NullReferenceException");
            }
            catch (InvalidCastException e)
            {
                HandleException(e, "InvalidCastException");
            }
        }

        /// <summary>
        /// Reacts to any screen change without checking the screen name, and removes itself first
        /// so it fires only once.
        /// </summary>
        private void AlbumTutorialStep2(string obj)
        {
            ScreenMgr.OnScreenChangedSignal.RemoveListener(AlbumTutorialStep2);
            AlbumTutorialStep3();
        }

        private void AlbumTutorialStep3()
        {
            try
            {
                var upgradeButton = FindObjectOfType<UpgradeButtonController>();
                ShowTutorialHole(AlbumTutorial3, new List<GameObject> { upgradeButton.gameObject }, _ =>
                {
                    // Steps 1 to 3 are recorded as done in one call and saved at once, before the
                    // upgrade begins.
                    GlobalData.HintsData.TutorialCompleted(new List<string>
                    {
                        @"AlbumTutorial1Played",
                        @"AlbumTutorial2Played",
                        @"AlbumTutorial3Played"
                    });
                    GlobalData.HintsData.Save();
                    // Subscribed before the upgrade click so that the PlayerUpgraded window's open
                    // event is caught.
                    WindowMgr.OnWindowEventSignal.AddListener(OnUpgradingWindowOpened);
                    upgradeButton.Button.onClick.Invoke();
                });
            }
            catch (NullReferenceException e)
            {
                HandleException(e, "NullReferenceException");
            }
            catch (InvalidCastException e)
            {
                HandleException(e, "InvalidCastException");
            }
        }

        private void OnUpgradingWindowOpened(WindowEventType eventType, WindowDetail wd)
        {
            // Other windows and events are ignored, and the listener stays attached until this one
            // arrives.
            if (eventType == WindowEventType.Open && wd.WindowDefinition.ID == WindowID.PlayerUpgraded)
            {
                WindowMgr.OnWindowEventSignal.RemoveListener(OnUpgradingWindowOpened);
                // The coroutine runs on the upgrade window's controller, so Unity stops it if that
                // window's object is destroyed or deactivated.
                wd.WindowController.StartCoroutine(WaitForUpgradeToFinish((PlayerUpgradeWindowController)wd.WindowController));
            }
        }

        private IEnumerator WaitForUpgradeToFinish(PlayerUpgradeWindowController playerUpgradeWindowController)
        {
            // Checks once per frame and treats the skip button turning inactive as the end of the
            // upgrade animation.
            while (playerUpgradeWindowController.SkipButton.IsActive())
            {
                yield return null;
            }
            AlbumTutorialStep4(playerUpgradeWindowController);
        }

        public void AlbumTutorialStep4(PlayerUpgradeWindowController playerUpgradeWindowController)
        {
            var objects = new List<GameObject> { playerUpgradeWindowController.ContinueButton.gameObject };
            ShowTutorialHole(AlbumTutorial4, objects, _ =>
            {
                FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._4_2_playerUpgEnd);
                playerUpgradeWindowController.ContinueButton.onClick.Invoke();
                // Subscribed before ChangeScreen so that the return to the main screen starts step
                // 5.
                ScreenMgr.OnScreenChangedSignal.AddListener(AlbumTutorialStep5);
                ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            });
        }

        private void AlbumTutorialStep5(string obj)
        {
            try
            {
                GlobalData.HintsData.TutorialCompleted(new List<string> { @"AlbumTutorial5Played" });
                ScreenMgr.OnScreenChangedSignal.RemoveListener(AlbumTutorialStep5);
                var leaderboardButton = FindObjectOfType<MainScreenToggleLeaderboardButton>();
                ShowTutorialHole(AlbumTutorial5, new List<GameObject> { leaderboardButton.gameObject }, data =>
                {
                    // Closing this overlay starts a league match directly instead of invoking the
                    // leaderboard button.
                    ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem.MultiplayerLeaguesManager.Instance.StartMatch();
                });
            }
            catch (NullReferenceException e)
            {
                HandleException(e, "NullReferenceException");
            }
            catch (InvalidCastException e)
            {
                HandleException(e, "InvalidCastException");
            }
        }
    }
}

/*
 * Introduces the chest in one of two ways. If the tutorial slot's chest is already claimable, it
 * highlights the slot and triggers the claim. Otherwise it highlights the slot, opens the chest,
 * waits for the speedup window and highlights its skip button. Both paths end when the ClaimChest
 * window closes, which records the chest tutorial as finished and hands over to the album
 * tutorial. Every window-signal handler filters for one window and event and then unsubscribes
 * itself.
 */
using System;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.Firebase;
using DG.Tweening;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialChestController : TutorialController
    {
        /// <summary>
        /// The slot fetched by StartChestTutorial; every later step and callback reads this same
        /// slot.
        /// </summary>
        private LinkedChestTimer _tutorialChestSlot;
        public TutorialTask ChestTutorial1;
        public TutorialTask ChestTutorial2;
        public TutorialTask ChestTutorial3;

        /// <summary>
        /// Returns true whenever the main screen supplies a slot, whichever branch runs, and false
        /// when no slot exists and nothing is shown.
        /// </summary>
        public bool StartChestTutorial(MainScreenController mainScreenController)
        {
            _tutorialChestSlot = mainScreenController.GetTutorialChestSlot();
            if (_tutorialChestSlot != null)
            {
                // An active claim button means the chest is ready, which skips the opening and
                // speedup steps.
                if (_tutorialChestSlot.ClaimButton.IsActive())
                {
                    ChestIsAlreadyClaimable();
                } 
                else
                {
                    ChestTutorialStep1();
                }
                return true;
            }
            return false;
        }

        private void ChestTutorialStep1()
        {
            try
            {
                FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._3_1_chest1Start);
                ShowTutorialHole(ChestTutorial1, new System.Collections.Generic.List<GameObject> { _tutorialChestSlot.gameObject }, ChestTutorialStep1Callback);
            }
            catch (NullReferenceException e)
            {
                HandleException(e, "NullReferenceException");
            }
            catch (InvalidCastException e)
            {
                HandleException(e, "InvalidCastException");
            }
            catch (ChestTutorialException e)
            {
                HandleException(e, "ChestTutorialException");
            }
        }

        private void ChestTutorialStep1Callback(WindowReturnData windowReturnData)
        {
            try
            {
                // Looks up the slot's stored chest record by SlotIndex; a null record makes the
                // property access throw NullReferenceException, which is handled below.
                var truhlaContainer = GlobalData.TruhlyData.GetTruhla(_tutorialChestSlot.SlotIndex);
                var chest = SoccerCurrency.SoccerInstance.GetChest(truhlaContainer.ChestID, truhlaContainer.ChestSecondaryID);
                // Subscribed before Open is pressed so that the ChestSpeedup window's open event
                // reaches ChestTutorialStep2.
                WindowMgr.OnWindowEventSignal.AddListener(ChestTutorialStep2);
                _tutorialChestSlot.OpenButton.onClick.Invoke();
            }
            catch (NullReferenceException e)
            {
                HandleException(e, "NullReferenceException");
            }
            catch (InvalidCastException e)
            {
                HandleException(e, "InvalidCastException");
            }
            catch (ChestTutorialException e)
            {
                HandleException(e, "ChestTutorialException");
            }
        }

        private void ChestTutorialStep2(WindowEventType eventType, WindowDetail wd)
        {
            // All other windows and events are ignored, and the handler stays subscribed until the
            // speedup window opens.
            if (eventType != WindowEventType.Open || wd.WindowDefinition.ID != WindowID.ChestSpeedup)
            {
                return;
            }
            WindowMgr.OnWindowEventSignal.RemoveListener(ChestTutorialStep2);

            try
            {
                // Chest step 1 is flagged here without saving; the save happens in
                // ChestTutorialFinished.
                GlobalData.HintsData.TutorialCompleted(new System.Collections.Generic.List<string> { @"ChestTutorial1Played" });
                // The claim-close listener is attached before the skip overlay so that a claim
                // following the skip is caught.
                WindowMgr.OnWindowEventSignal.AddListener(OnClaimWindowClosed);

                var windowController = FindObjectOfType<BriefcaseSpeedupWindowController>();
                ShowTutorialHole(ChestTutorial2, new System.Collections.Generic.List<GameObject> { windowController.SkipButton.gameObject }, clickedOrExpired =>
                {
                    // The skip button is pressed however the overlay closed, because the
                    // clickedOrExpired value isn't read.
                    windowController.SkipButton.onClick.Invoke();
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
            catch (ChestTutorialException e)
            {
                HandleException(e, "ChestTutorialException");
            }
        }

        private void ChestIsAlreadyClaimable()
        {
            try
            {
                // Attached before the overlay so that closing the claim window finishes the
                // tutorial on this path as well.
                WindowMgr.OnWindowEventSignal.AddListener(OnClaimWindowClosed);
                ShowTutorialHole(ChestTutorial3, new System.Collections.Generic.List<GameObject> { _tutorialChestSlot.gameObject }, _ =>
                {
                    _tutorialChestSlot.ClaimButton.onClick.Invoke();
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
            catch (ChestTutorialException e)
            {
                HandleException(e, "ChestTutorialException");
            }
        }

        private void OnClaimWindowClosed(WindowEventType eventType, WindowDetail wd)
        {
            // Only the Closed event of ClaimChest counts; an Open of the same window doesn't
            // finish the tutorial.
            if (eventType == WindowEventType.Closed && wd.WindowDefinition.ID == WindowID.ClaimChest)
            {
                WindowMgr.OnWindowEventSignal.RemoveListener(OnClaimWindowClosed);
                ChestTutorialFinished();
            }
        }

        private void ChestTutorialFinished()
        {
            try
            {
                // The played flag keeps the end event and the save from repeating, but the album
                // tutorial is attempted on every call.
                if (!GlobalData.HintsData.ChestTutorial3Played)
                {
                    FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._3_2_chest1End);
                    GlobalData.HintsData.TutorialCompleted(new System.Collections.Generic.List<string> { @"ChestTutorial3Played" }); 
                    GlobalData.HintsData.Save();
                }
                var albumController = FindObjectOfType<MainScreenController>().AlbumController;
                // StartAlbumTutorial applies its own played and card-level checks, so this call
                // may show nothing.
                albumController.StartAlbumTutorial();
            }
            catch (NullReferenceException e)
            {
                HandleException(e, "NullReferenceException");
            }
            catch (InvalidCastException e)
            {
                HandleException(e, "InvalidCastException");
            }
            catch (ChestTutorialException e)
            {
                HandleException(e, "ChestTutorialException");
            }
        }

        /// <summary>
        /// Caught by every step, next to NullReferenceException and InvalidCastException, and
        /// routed to HandleException.
        /// </summary>
        public class ChestTutorialException : Exception
        {
            public ChestTutorialException(string message) : base(message)
            {
                
            }
        }
    }
}

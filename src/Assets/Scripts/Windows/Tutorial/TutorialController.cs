/*
 * Base class for the tutorial controllers. ShowTutorialHole opens the TutorialMain overlay
 * pointing at given objects and runs a callback when it closes. HandleException is the shared
 * failure path that logs the error and turns every tutorial off.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialController : MonoBehaviour
    {
        protected void ShowTutorialHole(TutorialTask task, List<GameObject> objectsToPointAt, Action<WindowReturnData> onClosedCallback = null, Action<WindowDetail> onOpenedCallback = null)
        {
            // Passes no controller, enables reacting to clicks, and leaves Shadow at true; the
            // transforms are taken from the objects at the moment of the call.
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.TutorialMain, new TutorialContext(task, TutorialMainWindow.GetObjectTransforms(objectsToPointAt), null, true), onClosedCallback, onOpenedCallback);
        }

        protected void HandleException(Exception e, string type)
        {
            Debug.LogError("Could not initialize chest tutorial, skipping all tutorials: " + type + ": " + e.Message + Environment.NewLine + e.StackTrace);
            // Once every tutorial is flagged as played, later start checks such as
            // StartAlbumTutorial's find their flags set and do not run.
            GlobalData.HintsData.SetAllTutorialsPlayed();
            FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart.TutCrashed);
        }
    }
}

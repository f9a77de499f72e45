/*
 * Overlay window for one tutorial step. PrepareToOpenWindow unpacks a TutorialContext, gives the
 * target transforms to the task, and initialises the task with this window. The skip button drops
 * the pending close callback so the caller's chained step never runs, closes the overlay and marks
 * every tutorial as played. MoveHoleAnim slides the hole to a new target with the arrow hidden,
 * then notifies the current task. TutorialContext carries the task, targets and flags from the
 * controllers into this window.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.Scripts.Objects;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialMainWindow : WindowControllerExtended
    {
        public TutorialArrowController TutorialArrow;
        public GameObject TutorialHole;
        public RectTransform CanvasRT;
        public float MoveSpeed = 20f;
        public GameObject TutorialGuide;
        
        public RawImage dispBackground;
        public GameObject TutorialBackground;
        public Image bck1;
        public Image bck2;
        public Image bck3;
        public Image bck4;
        public Image pointingbck;
        public GameObject newpointingbck;

        public Localize GuideText;

        public TutorialTask CurrentTask;
        public Button SkipButton;

        protected internal override void PrepareToOpenWindow(object context)
        {
            // Overwritten on every opening with the parent's RectTransform, whatever was set in
            // the inspector.
            CanvasRT = transform.parent.GetComponent<RectTransform>();
            if (context != null)
            {
                // The context must be a TutorialContext, because any other object makes the cast
                // throw.
                var givenContext = (TutorialContext)context;
                CurrentTask = givenContext.Task;
                CurrentTask.FillTutorialSetups(givenContext.ObjectsPositions);
                CurrentTask.Initialize(this, givenContext.Controller, givenContext.ReactOnClick, givenContext.Shadow);
            }
        }

        void OnEnable()
        {
            // Adding in OnEnable and removing in OnDisable keeps one listener across repeated
            // openings.
            SkipButton.onClick.AddListener(OnSkipTutorialClicked);
        }

        void OnDisable()
        {
            SkipButton.onClick.RemoveListener(OnSkipTutorialClicked);
        }

        public void OnSkipTutorialClicked()
        {
            FirebaseManager.LogTutorialComplete();
            FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart.Skip);
            // Clearing OnClosed stops the controller's step callback, which would otherwise press
            // the highlighted button and start the next step.
            GetOpenedWindowDetail().OnClosed = null;
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.TutorialMain);
            Data.GlobalData.HintsData.SetAllTutorialsPlayed();
        }

        /// <summary>
        /// Keeps the input order, so an empty list gives an empty list.
        /// </summary>
        public static List<Transform> GetObjectTransforms(List<GameObject> gameObjects)
        {
            var result = new List<Transform>();
            for (int i = 0; i < gameObjects.Count; ++i)
            {
                result.Add(gameObjects[i].transform);
            }
            return result;
        }

        /// <summary>
        /// Compares the latest season and match as strings, and returns true only when both match.
        /// </summary>
        public static bool IsTimeToStart(SeasonIDs.ID seasonId, CampaignMatchIDs.ID matchId)
        {
            if (Assets.Scripts.SoccerMatchManager.SoccerCampaignsManager.Instance.LatestSeasonID == SeasonIDs.ToString(seasonId)
                && Assets.Scripts.SoccerMatchManager.SoccerCampaignsManager.Instance.LatestMatchID == CampaignMatchIDs.ToString(matchId))
            {
                return true;
            }
            return false;
        }

        public void MoveHoleAnim(Vector2 targetPos)
        {
            StartCoroutine(DoMoveHoleAnim(targetPos));
        }

        IEnumerator DoMoveHoleAnim(Vector2 target)
        {
            TutorialArrow.gameObject.SetActive(false);
            // Moves in local space at MoveSpeed units per second; at 20, a gap of 100 units takes
            // about 5 seconds, and movement stops within 0.1 units of the target.
            while (Vector2.Distance(TutorialHole.transform.localPosition, target) > 0.1f)
            {
                TutorialHole.transform.localPosition = Vector2.MoveTowards(TutorialHole.transform.localPosition, target, MoveSpeed * Time.deltaTime);
                yield return null;
            }
            TutorialArrow.gameObject.SetActive(true);
            if (CurrentTask != null)
            {
                // Called only after the arrow is shown again, so the task sees the hole already in
                // its final position.
                CurrentTask.MoveHoleAnimDone();
            }
        }
    }

    /// <summary>
    /// Shadow defaults to true and changes only through the constructor that takes it; ParamObject
    /// is set only by its own constructor.
    /// </summary>
    class TutorialContext
    {
        public TutorialTask Task;
        public List<Transform> ObjectsPositions;
        public object Controller;
        public bool ReactOnClick;
        public bool Shadow = true;
        public object ParamObject;

        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool reactOnClick, object paramObject)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = reactOnClick;
            ParamObject = paramObject;
        }
        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool reactOnClick, bool shadow)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = reactOnClick;
            Shadow = shadow;
        }
        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool reactOnClick)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = reactOnClick;
        }

        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
        }
    }
}

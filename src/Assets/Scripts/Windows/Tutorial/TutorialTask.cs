/*
 * One step of a tutorial, shown in the TutorialMain overlay window: the guide text and the objects
 * the overlay's hole points at. Initialize places the hole over the first object, shows or hides
 * the shadow and the guide, and, when the step reacts on click, closes the overlay when the hole is
 * tapped; the controller that opened the overlay then presses the highlighted control itself from
 * its close callback.
 */
using System.Collections.Generic;
using DorlaVia.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "TutorialTask", menuName = "DorlaVia/Tutorial/Tutorial Task")]
    public class TutorialTask : ScriptableObject
    {
        /// <summary>
        /// Localization term of the guide text; empty hides the guide.
        /// </summary>
        public string GuideTerm;

        private List<Transform> _targets = new List<Transform>();
        private TutorialMainWindow _window;
        private Button _holeButton;

        /// <summary>
        /// The overlay window the step is shown in; null before Initialize.
        /// </summary>
        protected TutorialMainWindow Window
        {
            get { return _window; }
        }

        /// <summary>
        /// The objects the step points at, the first one first.
        /// </summary>
        public void FillTutorialSetups(List<Transform> objectsPositions)
        {
            _targets = objectsPositions ?? new List<Transform>();
        }

        public void Initialize(TutorialMainWindow window, object controller, bool reactOnClick, bool shadow)
        {
            StopReactingOnClick();
            _window = window;

            if (window.TutorialBackground != null)
            {
                window.TutorialBackground.SetActive(shadow);
            }

            bool hasGuide = !string.IsNullOrEmpty(GuideTerm);
            if (window.TutorialGuide != null)
            {
                window.TutorialGuide.SetActive(hasGuide);
            }
            if (hasGuide && window.GuideText != null)
            {
                window.GuideText.SetTerm(GuideTerm);
            }

            bool hasTarget = _targets.Count > 0 && _targets[0] != null;
            if (hasTarget && window.TutorialHole != null)
            {
                window.TutorialHole.transform.position = _targets[0].position;
            }
            if (window.TutorialArrow != null)
            {
                window.TutorialArrow.gameObject.SetActive(hasTarget);
            }

            if (reactOnClick && window.TutorialHole != null)
            {
                _holeButton = window.TutorialHole.transform.GetOrAddComponent<Button>();
                _holeButton.onClick.AddListener(OnHoleClicked);
            }
        }

        /// <summary>
        /// Called by the overlay once its hole has moved to a new target.
        /// </summary>
        public virtual void MoveHoleAnimDone()
        {
        }

        /// <summary>
        /// The step is done: the overlay closes, which hands over to the controller's callback.
        /// </summary>
        protected virtual void OnHoleClicked()
        {
            StopReactingOnClick();
            if (_window != null)
            {
                _window.CloseWindow();
            }
        }

        private void StopReactingOnClick()
        {
            if (_holeButton != null)
            {
                _holeButton.onClick.RemoveListener(OnHoleClicked);
                _holeButton = null;
            }
        }
    }
}

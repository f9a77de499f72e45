/*
 * Runs the first match's scripted tutorial, which walks the player through right, left, jump and
 * kick in that order. InitializeTutorial must be called first: it collects the touch buttons,
 * disables them, builds the input axis names and starts the sequence after a delay. Each step
 * enables one button, shows a hint bubble and selector on it and subscribes a handler to that
 * button's click event. Handlers also fire from keyboard or gamepad input in Update, and each one
 * acts only while the state matches its step, then clears the hint and moves on. OnGoal closes the
 * tutorial and saves that it was played.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Localization;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Utils.Analytics;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class TutorialLevelController : MonoBehaviour
    {
        public GameObject HintBubblePrefab;
        public GameObject SelectorButtonPrefab;

        /// <summary>
        /// The current hint bubble and selector, or null when no hint is shown.
        /// </summary>
        private GameObject _activeBubble;
        private GameObject _activeSelector;

        private enum TutorialState
        {
            PRESS_LEFT,
            PRESS_RIGHT,
            PRESS_UP,
            PRESS_KICK,
            NONE
        }

        /// <summary>
        /// Picks the input axes, so channel 2 gives "Jump2", "Horz2" and "Fire2". The names are
        /// built once in InitializeTutorial, so changes made after that have no effect.
        /// </summary>
        [Range(1, 4)]
        public int _inputChannel = 1;

        public TutorialLocalization TutorialLocalization;

        /// <summary>
        /// The field starts at its default, PRESS_LEFT, before the tutorial begins, so handlers
        /// also check _tutorialStarted.
        /// </summary>
        private TutorialState _currentState;
        private Localize _activeBubbleLocalize;
        private LevelTouchControls _touchControls;
        private Button _buttonLeft;
        private Button _buttonRight;
        private Button _buttonUp;
        private Button _buttonKick;
        private List<Button> _buttonsArray = new List<Button>();

        private string _jumpActionName;
        private string _moveActionName;
        private string _kickActionName;
        private bool _tutorialStarted;

        public void InitializeTutorial(LevelTouchControls touchControls)
        {
            _touchControls = touchControls;

            _buttonLeft = touchControls.LeftButton.GetComponent<Button>();
            _buttonRight = touchControls.RightButton.GetComponent<Button>();
            _buttonUp = touchControls.JumpButton.GetComponent<Button>();
            _buttonKick = touchControls.KickButton.GetComponent<Button>();

            // The ability button is not collected, so DisableAllButtons leaves it as it is.
            _buttonsArray.Add(_buttonLeft);
            _buttonsArray.Add(_buttonRight);
            _buttonsArray.Add(_buttonUp);
            _buttonsArray.Add(_buttonKick);

            DisableAllButtons();
            UpdateActionNames();

            // For 3.5 seconds all four buttons stay disabled, and input is ignored because
            // _tutorialStarted is still false.
            Invoke("StartTutorial", 3.5f);
        }

        private void StartTutorial()
        {
            EnableButton(_buttonRight);
            GlobalAnalytics.LogTutorialStart(TutorialStep.match1.ToString());
            GlobalAnalytics.LogTutorialStep(TutorialStep.match1_start.ToString(), 1);
            ChangeState(TutorialState.PRESS_RIGHT);
            _tutorialStarted = true;
        }

        /// <summary>
        /// Parents both the bubble and the selector to the button and copies the anchors and pivot
        /// of the button's "Icon" child, so both share the icon's placement.
        /// </summary>
        private void SetBubblePosition(Button buttonName)
        {
            _activeBubble = Instantiate(HintBubblePrefab);
            _activeBubble.transform.SetParent(buttonName.transform);
            _activeBubble.transform.localScale = new Vector3(1f, 1f, 1f);
            _activeBubbleLocalize = _activeBubble.transform.Find("Text").GetComponent<Localize>();

            RectTransform _bubbleRectTransform = _activeBubble.GetComponent<RectTransform>();
            RectTransform _bgButtonRecTransform = buttonName.transform.Find("Icon").GetComponent<RectTransform>();
            _bubbleRectTransform.anchorMin = _bgButtonRecTransform.anchorMin;
            _bubbleRectTransform.anchorMax = _bgButtonRecTransform.anchorMax;
            _bubbleRectTransform.pivot = _bgButtonRecTransform.pivot;
            // The bubble sits 1.2 icon heights above the icon. For example, an icon at y 50 and
            // 100 high puts the bubble at y 170.
            _bubbleRectTransform.anchoredPosition = new Vector2(
                _bgButtonRecTransform.anchoredPosition.x,
                _bgButtonRecTransform.anchoredPosition.y + _bgButtonRecTransform.sizeDelta.y * 1.2f
            );

            _activeSelector = Instantiate(SelectorButtonPrefab);
            _activeSelector.transform.SetParent(buttonName.transform);
            // As the first sibling, the selector is drawn before the button's other children and
            // so appears behind them.
            _activeSelector.transform.SetAsFirstSibling();
            _activeSelector.transform.localScale = new Vector3(1f, 1f, 1f);

            RectTransform _selectorRectTransform = _activeSelector.GetComponent<RectTransform>();
            _selectorRectTransform.anchorMin = _bgButtonRecTransform.anchorMin;
            _selectorRectTransform.anchorMax = _bgButtonRecTransform.anchorMax;
            _selectorRectTransform.pivot = _bgButtonRecTransform.pivot;
            _selectorRectTransform.anchoredPosition = new Vector2(
                _bgButtonRecTransform.anchoredPosition.x,
                _bgButtonRecTransform.anchoredPosition.y
            );

            _activeBubble.GetComponent<Animator>().SetBool("Created", true);
        }

        /// <summary>
        /// The bubble is not destroyed here. It gets the animator's "Destroy" trigger, while the
        /// selector is only hidden. Clearing the references lets the next step create a fresh pair.
        /// </summary>
        private void DestroyBubble()
        {
            if (_activeBubble != null)
            {
                var _animator = _activeBubble.GetComponent<Animator>();
                _animator.SetTrigger("Destroy");

                _activeSelector.SetActive(false);
                _activeSelector = null;
                _activeBubble = null;
                _activeBubbleLocalize = null;
            }
        }

        private void EnableButton(Button button)
        {
            button.interactable = true;
            // Turning off raycastTarget on a disabled button also keeps its Image from catching
            // touches.
            button.GetComponent<Image>().raycastTarget = true;
        }

        private void DisableAllButtons()
        {
            foreach (var curButton in _buttonsArray)
            {
                curButton.interactable = false;
                curButton.GetComponent<Image>().raycastTarget = false;
            }
        }

        /// <summary>
        /// Each step shows the hint on its button and subscribes the matching handler, which
        /// unsubscribes itself once the step is done. NONE shows nothing and subscribes nothing.
        /// </summary>
        private void ChangeState(TutorialState newState)
        {
            _currentState = newState;
            switch (_currentState)
            {
                case TutorialState.PRESS_RIGHT:
                    SetBubblePosition(_buttonRight);
                    if (_activeBubbleLocalize != null)
                    {
                        _activeBubbleLocalize.Term = TutorialLocalization.GoRight.Term;
                    }
                    _touchControls.RightButton.OnClickEvent += OnRightPressed;
                    break;
                case TutorialState.PRESS_LEFT:
                    SetBubblePosition(_buttonLeft);
                    if (_activeBubbleLocalize != null)
                    {
                        _activeBubbleLocalize.Term = TutorialLocalization.GoLeft.Term;
                    }
                    _touchControls.LeftButton.OnClickEvent += OnLeftPressed;
                    break;
                case TutorialState.PRESS_UP:
                    SetBubblePosition(_buttonUp);
                    if (_activeBubbleLocalize != null)
                    {
                        _activeBubbleLocalize.Term = TutorialLocalization.Jump.Term;
                    }
                    _touchControls.JumpButton.OnClickEvent += OnUpPressed;
                    break;
                case TutorialState.PRESS_KICK:
                    SetBubblePosition(_buttonKick);
                    if (_activeBubbleLocalize != null)
                    {
                        _activeBubbleLocalize.Term = TutorialLocalization.Kick.Term;
                    }
                    _touchControls.KickButton.OnClickEvent += OnKickPressed;
                    break;
                default:
                    break;
            }
        }

        void Update()
        {
            // The action names stay null until InitializeTutorial runs, so no input is read before
            // that.
            if (_jumpActionName == null)
            {
                return;
            }

            // Jump reacts while the button is held, and kick only on the frame it is pressed.
            // Because of the state checks, repeated calls do nothing outside their own step.
            if (Input.GetButton(_jumpActionName)) OnUpPressed();
            if (Input.GetButtonDown(_kickActionName)) OnKickPressed();

            var _horz = Input.GetAxisRaw(_moveActionName);
            // A negative axis value counts as left and a positive one as right. Zero does neither.
            if (_horz < 0f)
                OnLeftPressed();
            else if (_horz > 0f)
                OnRightPressed();
        }

        private void OnLeftPressed()
        {
            if(!_tutorialStarted)
            {
                return;
            }

            // Each handler advances only from its own step, so the order stays right (step 2),
            // left (3), jump (4), kick (5).
            if (_currentState != TutorialState.PRESS_LEFT) return;

            DestroyBubble();
            _touchControls.LeftButton.OnClickEvent -= OnLeftPressed;
            GlobalAnalytics.LogTutorialStep(TutorialStep.match1_pressedLeft.ToString(), 3);
            EnableButton(_buttonUp);
            ChangeState(TutorialState.PRESS_UP);
        }

        private void OnRightPressed()
        {
            if (!_tutorialStarted)
            {
                return;
            }

            if (_currentState != TutorialState.PRESS_RIGHT) return;

            DestroyBubble();
            _touchControls.RightButton.OnClickEvent -= OnRightPressed;
            GlobalAnalytics.LogTutorialStep(TutorialStep.match1_pressedRight.ToString(), 2);
            EnableButton(_buttonLeft);
            ChangeState(TutorialState.PRESS_LEFT);
        }

        private void OnUpPressed()
        {
            if (!_tutorialStarted)
            {
                return;
            }

            if (_currentState != TutorialState.PRESS_UP) return;

            DestroyBubble();
            // The state passes through NONE, which does nothing, and then moves on to the kick
            // step.
            ChangeState(TutorialState.NONE);
            _touchControls.JumpButton.OnClickEvent -= OnUpPressed;
            GlobalAnalytics.LogTutorialStep(TutorialStep.match1_pressedUp.ToString(), 4);
            EnableButton(_buttonKick);
            ChangeState(TutorialState.PRESS_KICK);
        }

        IEnumerator DelayOpenWindow()
        {
            yield return new WaitForSeconds(1.3f);
            WindowManager.Instance.OpenWindow(WindowID.BeforeLevelFirstTutorialWindow, null, null, OnTutWatch);
        }

        private void OnTutWatch(WindowDetail arg1, object arg2)
        {
            EnableButton(_buttonKick);
            ChangeState(TutorialState.PRESS_KICK);
        }

        private void OnKickPressed()
        {
            // There is no _tutorialStarted check here because the state only reaches PRESS_KICK
            // after the tutorial has started. Kicking ends the scripted steps, and the bubble
            // stays until OnGoal.
            if (_currentState != TutorialState.PRESS_KICK) return;
            _touchControls.KickButton.OnClickEvent -= OnKickPressed;
            GlobalAnalytics.LogTutorialStep(TutorialStep.match1_pressedKick.ToString(), 5);
        }

        /// <summary>
        /// Logs step 6, removes any hint still shown, and saves that the first tutorial was played.
        /// </summary>
        public void OnGoal()
        {
            GlobalAnalytics.LogTutorialStep(TutorialStep.match1_won.ToString(), 6);

            if (_activeBubble != null)
            {
                DestroyBubble();
            }
            CampaignGlobalData.Tutorial1Played = true;
            CampaignGlobalDS.Save();
        }

        private void UpdateActionNames()
        {
            _jumpActionName = $"Jump{_inputChannel}";
            _moveActionName = $"Horz{_inputChannel}";
            _kickActionName = $"Fire{_inputChannel}";
        }
    }
}

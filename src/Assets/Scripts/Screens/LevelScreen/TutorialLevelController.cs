/*
 * Runs the scripted hints of the first match. InitializeTutorial locks every touch button, and
 * after a 3.5 second delay the tutorial unlocks one button at a time through left, jump, walking
 * right to a target, and kick. ChangeState places a hint bubble and selector over the current
 * button and hooks one handler to that button's click or to the ghost target's trigger. Each
 * handler checks the current state, removes the bubble and its own hook, logs a progress event,
 * unlocks the next button and moves to the next state. Update sends named input-axis presses to
 * the same handlers, and OnGoal saves that the tutorial was played.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Localization;
using Assets.Scripts.Utils.Firebase;
using I2.Loc;
using DorlaVia.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
	public class TutorialLevelController : MonoBehaviour
	{
		/// <summary>
		/// Steps in the order they are played. NONE has no case in ChangeState, so entering it
		/// shows no bubble and hooks nothing.
		/// </summary>
		private enum TutorialState
		{
			PRESS_LEFT = 0,
			PRESS_UP = 1,
			PRESS_RIGHT = 2,
			PRESS_KICK = 3,
			NONE = 4
		}

		public GameObject HintBubblePrefab;

		public GameObject SelectorButtonPrefab;

		public TutorialLocalization TutorialLocalization;

		public TutorialGhostTarget GhostTarget;

		private GameObject _activeBubble;

		private GameObject _activeSelector;

		private Localize _activeBubbleLocalize;

		private LevelTouchControls _touchControls;

		private Button _buttonLeft;

		private Button _buttonRight;

		private Button _buttonUp;

		private Button _buttonKickHigh;

		private Button _buttonKickLow;

		private List<Button> _buttonsArray = new List<Button>();

		/// <summary>
		/// Suffix for the input names built in UpdateActionNames. With the default 1 they become
		/// Jump1, Horz1 and KickHigh1.
		/// </summary>
		public int _inputChannel = 1;

		private string _jumpActionName;

		private string _moveActionName;

		private string _kickHighActionName;

		/// <summary>
		/// Stays false during the start delay, so the left, jump and target handlers ignore input
		/// until StartTutorial runs.
		/// </summary>
		private bool _tutorialStarted;

		private TutorialState _currentState;

		/// <summary>
		/// Fills the button fields that StartTutorial and every handler read, so it must run before
		/// the delayed start fires. floorY moves the ghost target down to the floor and keeps its x
		/// and z. The target stays hidden until the PRESS_RIGHT step.
		/// </summary>
		public void InitializeTutorial(LevelTouchControls touchControls, float floorY)
		{
			_touchControls = touchControls;
			_buttonLeft = touchControls.LeftButton.GetComponent<Button>();
			_buttonRight = touchControls.RightButton.GetComponent<Button>();
			_buttonUp = touchControls.JumpButton.GetComponent<Button>();
			_buttonKickHigh = touchControls.KickHighButton.GetComponent<Button>();
			_buttonKickLow = touchControls.KickLowButton.GetComponent<Button>();
			_buttonsArray.Add(_buttonLeft);
			_buttonsArray.Add(_buttonRight);
			_buttonsArray.Add(_buttonUp);
			_buttonsArray.Add(_buttonKickLow);
			_buttonsArray.Add(_buttonKickHigh);
			// All five buttons start non-interactable and ignore raycasts. Each step then unlocks
			// only the button it needs.
			DisableAllButtons();
			// Until this runs the action names are null and Update returns early.
			UpdateActionNames();
			if (GhostTarget != null)
			{
				GhostTarget.transform.position = GhostTarget.transform.position.WithY(floorY);
				GhostTarget.gameObject.SetActive(false);
			}
			// Invoked by method name, so renaming StartTutorial would silently stop the tutorial
			// from starting.
			Invoke("StartTutorial", 3.5f);
		}

		private void StartTutorial()
		{
			EnableButton(_buttonLeft);
			ChangeState(TutorialState.PRESS_LEFT);
			_tutorialStarted = true;
		}

		/// <summary>
		/// Creates a new bubble and selector as children of the given button, aligned to its Icon
		/// child. The bubble copies the icon's anchors and pivot and sits 1.2 icon heights higher
		/// at 0.75 scale. For example, an icon at y 40 with height 100 puts the bubble at y 160.
		/// </summary>
		private void SetBubblePosition(Button button)
		{
			_activeBubble = UnityEngine.Object.Instantiate(HintBubblePrefab);
			_activeBubble.transform.SetParent(button.transform);
			_activeBubble.transform.localScale = new Vector3(1f, 1f, 1f);
			_activeBubbleLocalize = _activeBubble.transform.Find("Text").GetComponent<Localize>();
			RectTransform bubbleRect = _activeBubble.GetComponent<RectTransform>();
			RectTransform iconRect = button.transform.Find("Icon").GetComponent<RectTransform>();
			bubbleRect.anchorMin = iconRect.anchorMin;
			bubbleRect.anchorMax = iconRect.anchorMax;
			bubbleRect.pivot = iconRect.pivot;
			bubbleRect.anchoredPosition = new Vector2(iconRect.anchoredPosition.x, iconRect.anchoredPosition.y + iconRect.sizeDelta.y * 1.2f);
			bubbleRect.localScale = 0.75f * Vector3.one;
			_activeSelector = UnityEngine.Object.Instantiate(SelectorButtonPrefab);
			_activeSelector.transform.SetParent(button.transform);
			// As first sibling the selector is drawn behind the button's other children.
			_activeSelector.transform.SetAsFirstSibling();
			_activeSelector.transform.localScale = Vector3.one;
			RectTransform selectorRect = _activeSelector.GetComponent<RectTransform>();
			selectorRect.anchorMin = iconRect.anchorMin;
			selectorRect.anchorMax = iconRect.anchorMax;
			selectorRect.pivot = iconRect.pivot;
			selectorRect.anchoredPosition = new Vector2(iconRect.anchoredPosition.x, iconRect.anchoredPosition.y);
			_activeBubble.GetComponent<Animator>().SetBool("Created", true);
		}

		/// <summary>
		/// Nothing is destroyed directly here. The Destroy trigger leaves the bubble's removal to
		/// its animator, and the selector is only hidden. Clearing the fields lets the next
		/// SetBubblePosition create a fresh pair.
		/// </summary>
		private void DestroyBubble()
		{
			if (_activeBubble != null)
			{
				_activeBubble.GetComponent<Animator>().SetTrigger("Destroy");
				_activeSelector.SetActive(false);
				_activeSelector = null;
				_activeBubble = null;
				_activeBubbleLocalize = null;
			}
		}

		private void EnableButton(Button button)
		{
			button.interactable = true;
			button.GetComponent<Image>().raycastTarget = true;
		}

		private void DisableAllButtons()
		{
			foreach (Button buttons in _buttonsArray)
			{
				buttons.interactable = false;
				buttons.GetComponent<Image>().raycastTarget = false;
			}
		}

		/// <summary>
		/// Each case sets the bubble text from TutorialLocalization and hooks one completion
		/// source. The hooked handler unhooks itself once its step is done.
		/// </summary>
		private void ChangeState(TutorialState newState)
		{
			_currentState = newState;
			switch (_currentState)
			{
			case TutorialState.PRESS_LEFT:
			{
				SetBubblePosition(_buttonLeft);
				if (_activeBubbleLocalize != null)
				{
					_activeBubbleLocalize.Term = TutorialLocalization.GoLeft.Term;
				}
				_touchControls.LeftButton.OnClickEvent += OnLeftPressed;
				break;
			}
			case TutorialState.PRESS_UP:
			{
				SetBubblePosition(_buttonUp);
				if (_activeBubbleLocalize != null)
				{
					_activeBubbleLocalize.Term = TutorialLocalization.Jump.Term;
				}
				_touchControls.JumpButton.OnClickEvent += OnUpPressed;
				break;
			}
			case TutorialState.PRESS_RIGHT:
			{
				SetBubblePosition(_buttonRight);
				if (_activeBubbleLocalize != null)
				{
					_activeBubbleLocalize.Term = TutorialLocalization.GoRight.Term;
				}
				// Without a ghost target no trigger can finish this step. Only a positive move
				// axis in Update reaches OnGhostReached.
				if (GhostTarget != null)
				{
					GhostTarget.gameObject.SetActive(value: true);
					GhostTarget.OnTriggerEntered += OnGhostReached;
				}
				break;
			}
			case TutorialState.PRESS_KICK:
			{
				SetBubblePosition(_buttonKickHigh);
				if (_activeBubbleLocalize != null)
				{
					_activeBubbleLocalize.Term = TutorialLocalization.Kick.Term;
				}
				_touchControls.KickHighButton.OnClickEvent += OnKickPressed;
				break;
			}
			}
		}

		/// <summary>
		/// GetButton is true every frame while jump is held, and any positive move axis counts as
		/// reaching the ghost without walking there. The state checks in the handlers turn repeated
		/// calls into no-ops.
		/// </summary>
		private void Update()
		{
			if (_jumpActionName == null)
			{
				return;
			}
			if (Input.GetButton(_jumpActionName))
			{
				OnUpPressed();
			}
			if (Input.GetButtonDown(_kickHighActionName))
			{
				OnKickPressed();
			}
			float axisRaw = Input.GetAxisRaw(_moveActionName);
			if (axisRaw < 0f)
			{
				OnLeftPressed();
			}
			else if (axisRaw > 0f)
			{
				OnGhostReached();
			}
		}

		private void OnLeftPressed()
		{
			if (_tutorialStarted && _currentState == TutorialState.PRESS_LEFT)
			{
				DestroyBubble();
				_touchControls.LeftButton.OnClickEvent -= OnLeftPressed;
				FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_2_pressedLeft);
				EnableButton(_buttonUp);
				ChangeState(TutorialState.PRESS_UP);
			}
		}

		private void OnGhostReached()
		{
			if (!_tutorialStarted || _currentState != TutorialState.PRESS_RIGHT)
			{
				return;
			}
			DestroyBubble();
			if (GhostTarget != null)
			{
				GhostTarget.OnTriggerEntered -= OnGhostReached;
				GhostTarget.gameObject.SetActive(value: false);
			}
			FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_4_reachedGhost);
			EnableButton(_buttonKickHigh);
			ChangeState(TutorialState.PRESS_KICK);
		}

		private void OnUpPressed()
		{
			if (_tutorialStarted && _currentState == TutorialState.PRESS_UP)
			{
				DestroyBubble();
				ChangeState(TutorialState.NONE);
				_touchControls.JumpButton.OnClickEvent -= OnUpPressed;
				FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_3_pressedUp);
				// Locks left and jump again, so only the right button works during the walk.
				DisableAllButtons();
				EnableButton(_buttonRight);
				ChangeState(TutorialState.PRESS_RIGHT);
			}
		}

		/// <summary>
		/// Only unhooks itself and logs. The kick bubble stays until OnGoal removes it.
		/// </summary>
		private void OnKickPressed()
		{
			if (_currentState == TutorialState.PRESS_KICK)
			{
				_touchControls.KickHighButton.OnClickEvent -= OnKickPressed;
				FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_5_pressedKick);
			}
		}

		/// <summary>
		/// Logs the win and saves Tutorial1Played whatever step the tutorial reached, and clears
		/// any bubble still shown.
		/// </summary>
		public void OnGoal()
		{
			FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_6_match1Won);
			if (_activeBubble != null)
			{
				DestroyBubble();
			}
			GlobalData.CampaignGlobalData.Tutorial1Played = true;
			GlobalData.CampaignGlobalDS.Save();
		}

		/// <summary>
		/// Names must match the input manager's axis and button names, or the Input calls in Update
		/// fail.
		/// </summary>
		private void UpdateActionNames()
		{
			_jumpActionName = $"Jump{_inputChannel}";
			_moveActionName = $"Horz{_inputChannel}";
			_kickHighActionName = $"KickHigh{_inputChannel}";
		}
	}
}

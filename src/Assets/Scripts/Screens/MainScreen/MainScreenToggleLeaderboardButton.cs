/*
 * Flips the main screen animator's LeaderboardShown flag each time the button is clicked, ignoring
 * clicks within half a second of the last accepted one. The listener is added when enabled and
 * removed when disabled, and a flag stops it being added twice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.MainScreen
{
	public class MainScreenToggleLeaderboardButton : MonoBehaviour
	{
		private Button _button;

		[SerializeField]
		private Animator _mainScreenAnimator;

		private readonly int _animatorHashLeaderboardShown = Animator.StringToHash("LeaderboardShown");

		private bool _listenerRegistered;

		private const float DelayBetweenClicks = 0.5f;

		/// <summary>
		/// Earliest Time.time at which a click is accepted again.
		/// </summary>
		private float _nextReadyClick;

		private void Awake()
		{
			_button = GetComponent<Button>();
		}

		private void OnEnable()
		{
			RegisterListener();
		}

		private void OnDisable()
		{
			RemoveListener();
		}
 
		private void RegisterListener()
		{
			if (_button != null && !_listenerRegistered)
			{
				_listenerRegistered = true;
				_button.onClick.AddListener(OnButtonClicked);
			}
		}

		private void RemoveListener()
		{
			if ((bool)_button)
			{
				_button.onClick.RemoveListener(OnButtonClicked);
			}
			_listenerRegistered = false;
		}

		private void OnButtonClicked()
		{
			// For example, a click at 2.0 seconds is accepted and blocks further clicks until 2.5.
			if (!(Time.time < _nextReadyClick))
			{
				ToggleLeaderboard();
				_nextReadyClick = Time.time + 0.5f;
			}
		}

		private void ToggleLeaderboard()
		{
			bool value = _mainScreenAnimator.GetBool(_animatorHashLeaderboardShown);
			value = !value;
			if (_mainScreenAnimator != null)
			{
				_mainScreenAnimator.SetBool(_animatorHashLeaderboardShown, value);
			}
		}
	}
}

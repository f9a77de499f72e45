/*
 * Fakes an interstitial for testing. Load waits a random virtual time in a coroutine before
 * marking the ad loaded for the requested tag. ShowIfReady covers the screen with a dark overlay
 * and clears the loaded state at once. A full-width IMGUI button then closes the overlay, sends
 * the close signal and may start the next load. The loaded flag, the loaded tag and the loading
 * tag together decide what IsLoaded reports.
 */
using System.Collections;
using DorlaVia.DataStructures.MinMax;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Adverts.MockAds
{
	public class MockInterstitialAds : MonoBehaviour, IInterstitialAds
	{
		#region Signals

		private Signal<bool> _onInterstitialLoadedChangeSignal;
		private Signal _onInterstitialClosedSignal;

		public Signal<bool> OnInterstitialLoadedChangeSignal
		{
			get
			{
				if (_onInterstitialLoadedChangeSignal == null)
					_onInterstitialLoadedChangeSignal = new Signal<bool>();
				return _onInterstitialLoadedChangeSignal;
			}
		}

		public Signal OnInterstitialClosedSignal
		{
			get
			{
				if (_onInterstitialClosedSignal == null)
					_onInterstitialClosedSignal = new Signal();
				return _onInterstitialClosedSignal;
			}
		}

		#endregion

		[Header("Loading")]
		public bool AutoPreload = true;
		/// <summary>
		/// Seconds before the first automatic Load.
		/// </summary>
		public int AutoPreloadDelay = 5;
		public bool ReloadAfterShown = true;

		[MinMax(0, 30)]
		public MinMaxPair VirtualLoadTime = new MinMaxPair(2, 10);

		private bool _adIsLoaded;
		/// <summary>
		/// The tag the current ad was loaded for. IsLoaded matches only this exact tag, and a null
		/// tag matches only null.
		/// </summary>
		private string _loadedTag;
		/// <summary>
		/// Holds the tag from Load until the load coroutine moves it into _loadedTag.
		/// </summary>
		private string _loadingTag;
		
		private readonly GUIStyle _debugStyle = new GUIStyle();
		private GameObject _screenBlocker;

		private bool _loadingInterstitial;

		private bool _wasMuted;
		private bool _showingInterstitial;

		#region Lifetime

		private void Start()
		{
			_debugStyle.normal.textColor = Color.white;
			_debugStyle.alignment        = TextAnchor.MiddleCenter;
			// The arithmetic is integer arithmetic before rounding. A screen 1080 wide gives
			// 13*1080 = 14040, then 14040/480 = 29.
			_debugStyle.fontSize         = Mathf.RoundToInt(13 * Screen.width / 480);

			if (AutoPreload)
				StartCoroutine(DelayedLoad(AutoPreloadDelay));
		}

		private IEnumerator DelayedLoad(float time)
		{
			yield return new WaitForSeconds(time);
			Load();
		}

		private Rect NewRect(float x, float y, float width, float height)
		{
			// Turns percentages of the screen into pixels. For example, NewRect(3, 87, 94, 10) on
			// a 1080 by 1920 screen gives x 32.4, y 1670.4, width 1015.2 and height 192.
			x      = (Screen.width  * x) / 100f;
			y      = (Screen.height * y) / 100f;
			width  = (Screen.width  * width) / 100f;
			height = (Screen.height * height) / 100f;
			var rect = new Rect(x, y, width, height);
			return rect;
		}

		private void OnGUI()
		{
			if (_showingInterstitial)
			{
				// Draws the button on top of other IMGUI output so it stays reachable above the
				// overlay.
				GUI.depth = 100;
				if (GUI.Button(NewRect(3, 87, 94, 10), "Close Interstitial", _debugStyle))
					HandleOnAdClosed();
			}
		}

		private void OnDestroy()
		{
			if (_onInterstitialLoadedChangeSignal != null)
			{
				_onInterstitialLoadedChangeSignal.RemoveListenerAll();
				_onInterstitialLoadedChangeSignal = null;
			}

			if (_onInterstitialClosedSignal != null)
			{
				_onInterstitialClosedSignal.RemoveListenerAll();
				_onInterstitialClosedSignal = null;
			}
		}

		#endregion

		public void Load(string adTag = null)
		{
			// Only one simulated load runs at a time. A second call during the wait does nothing.
			if (_loadingInterstitial)
				return;

			if (IsLoaded(adTag))
			{
				Debug.LogWarning("[MockAds] Interstitial already loaded");
				return;
			}

			_loadingInterstitial = true;
			_loadingTag = adTag;
			// The tag is fixed now, so a Load("a") followed by IsLoaded("b") reports false even
			// after the wait.
			StartCoroutine(DelayedAdLoading(VirtualLoadTime.RandomValue));
		}

		public bool ShowIfReady(string adTag = null)
		{
			if (IsLoaded(adTag))
			{
				HandleOnAdOpening();
				return true;
			}

			return false;
		}

		public bool IsLoaded(string adTag = null)
		{
			// For example, after Load("menu") finishes, IsLoaded("menu") is true and IsLoaded() is
			// false.
			return _adIsLoaded && _loadedTag == adTag;
		}

		private void SetIsLoaded(bool loaded)
		{
			_adIsLoaded = loaded;

			if (_onInterstitialLoadedChangeSignal != null)
				_onInterstitialLoadedChangeSignal.Dispatch(IsLoaded(_loadedTag));
		}

		private IEnumerator DelayedAdLoading(float time)
		{
			yield return new WaitForSeconds(time);

			_loadedTag       = _loadingTag;
			_loadingTag      = null;
			_loadingInterstitial = false;
			// Clearing the loading flag before SetIsLoaded lets a listener call Load from the
			// signal.
			SetIsLoaded(true);
		}

		#region Callbacks

		private void HandleOnAdOpening()
		{
			_screenBlocker = MockUtils.ShowBlockingOverlay(new Color(0, 0, 0, 0.7f));
			_showingInterstitial = true;

			// The ad counts as used up the moment it opens, so listeners hear false before the
			// overlay is closed.
			_loadedTag = null;
			SetIsLoaded(false);
		}

		private void HandleOnAdClosed()
		{
			// Removes the overlay root, which takes its child image with it.
			Destroy(_screenBlocker);
			_showingInterstitial = false;

			if (_onInterstitialClosedSignal != null)
				_onInterstitialClosedSignal.Dispatch();

			if (ReloadAfterShown)
				Load(null);
		}

		#endregion
	}
}

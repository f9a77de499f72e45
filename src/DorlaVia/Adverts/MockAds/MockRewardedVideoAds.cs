using System.Collections;
using DorlaVia.DataStructures.MinMax;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Adverts.MockAds
{
	public class MockRewardedVideoAds : MonoBehaviour, IRewardedVideoAds
	{
		#region Signals

		/// <summary>
		/// Created on first read. Dispatch happens only once a signal exists, and OnDestroy clears
		/// its listeners.
		/// </summary>
		private Signal<bool> _onVideoLoadedChangeSignal;
		private Signal<string, bool> _onVideoWatchResultSignal;

		public Signal<bool> OnVideoLoadedChangeSignal
		{
			get
			{
				if (_onVideoLoadedChangeSignal == null)
					_onVideoLoadedChangeSignal = new Signal<bool>();
				return _onVideoLoadedChangeSignal;
			}
		}

		public Signal<string, bool> OnVideoWatchResultSignal
		{
			get
			{
				if (_onVideoWatchResultSignal == null)
					_onVideoWatchResultSignal = new Signal<string, bool>();
				return _onVideoWatchResultSignal;
			}
		}

		#endregion

		[Header("Loading")]
		public bool AutoPreload = true;
		public int AutoPreloadDelay = 5;
		public bool ReloadAfterShown = true;

		[MinMax(0, 30)]
		public MinMaxPair VirtualLoadTime = new MinMaxPair(2, 10);

		private bool _adIsLoaded;
		/// <summary>
		/// The tag the current video was loaded for. IsLoaded accepts only an exact match, with
		/// null matching only null.
		/// </summary>
		private string _loadedTag;
		private string _loadingTag;
		
		private readonly GUIStyle _debugStyle = new GUIStyle();
		private GameObject _screenBlocker;

		private bool _loadingVideo;

		private bool _wasMuted;
		/// <summary>
		/// The ID given to ShowIfReady, held until one of the two buttons reports the result.
		/// </summary>
		private string _watchingVideoID;
		private bool _showingVideo;

		#region Lifetime

		private void Start()
		{
			_debugStyle.normal.textColor = Color.white;
			_debugStyle.alignment        = TextAnchor.MiddleCenter;
			// This is integer arithmetic, so a screen 1080 wide gives 14040/480 = 29.
			_debugStyle.fontSize         = Mathf.RoundToInt(13 * Screen.width / 480);

			if (AutoPreload)
				StartCoroutine(DelayedLoad(AutoPreloadDelay));
		}

		private IEnumerator DelayedLoad(float time)
		{
			yield return new WaitForSeconds(time);
			Load();
		}

		/// <summary>
		/// Maps percentages of the screen to pixels. For example, NewRect(52, 87, 45, 10) on a 1080
		/// by 1920 screen gives x 561.6, y 1670.4, width 486 and height 192.
		/// </summary>
		private Rect NewRect(float x, float y, float width, float height)
		{
			x      = (Screen.width  * x) / 100f;
			y      = (Screen.height * y) / 100f;
			width  = (Screen.width  * width) / 100f;
			height = (Screen.height * height) / 100f;
			var rect = new Rect(x, y, width, height);
			return rect;
		}

		private void OnGUI()
		{
			if (_showingVideo)
			{
				GUI.depth = 100;
				// The two half-width buttons stand in for the SDK's close and reward events.
				// Skipped reports false and Watched reports true.
				if (GUI.Button(NewRect(3, 87, 45, 10), "Video Skipped", _debugStyle))
					HandleRewardVideoClosed();

				if (GUI.Button(NewRect(52, 87, 45, 10), "Video Watched", _debugStyle))
					HandleRewardVideoRewarded();
			}
		}

		private void OnDestroy()
		{
			if (_onVideoLoadedChangeSignal != null)
			{
				_onVideoLoadedChangeSignal.RemoveListenerAll();
				_onVideoLoadedChangeSignal = null;
			}

			if (_onVideoWatchResultSignal != null)
			{
				_onVideoWatchResultSignal.RemoveListenerAll();
				_onVideoWatchResultSignal = null;
			}
		}

		#endregion

		#region Rewarded Video

		public void Load(string adTag = null)
		{
			// A second Load during the simulated wait is ignored.
			if (_loadingVideo)
				return;

			if (IsLoaded(adTag))
			{
				Debug.LogWarning("[MockAds] Video already loaded");
				return;
			}

			_loadingVideo = true;
			_loadingTag = adTag;
			// The tag is captured now and becomes the loaded tag when the coroutine finishes.
			StartCoroutine(DelayedAdLoading(VirtualLoadTime.RandomValue));
		}

		/// <summary>
		/// Unlike the SDK version, this show does not check for a video already in progress. A show
		/// is possible only once a new load has finished.
		/// </summary>
		public bool ShowIfReady(string uniqueVideoID, string adTag = null)
		{
			if (IsLoaded(adTag))
			{
				_watchingVideoID = uniqueVideoID;
				HandleRewardVideoStarted();
				return true;
			}

			return false;
		}

		public bool IsLoaded(string adTag = null)
		{
			// For example, after Load("shop") finishes, IsLoaded("shop") is true and IsLoaded() is
			// false.
			return _adIsLoaded && _loadedTag == adTag;
		}

		private void SetIsLoaded(bool loaded)
		{
			_adIsLoaded = loaded;

			if (_onVideoLoadedChangeSignal != null)
				_onVideoLoadedChangeSignal.Dispatch(IsLoaded(_loadedTag));
		}

		private IEnumerator DelayedAdLoading(float time)
		{
			yield return new WaitForSeconds(time);

			_loadedTag       = _loadingTag;
			_loadingTag      = null;
			// Cleared before SetIsLoaded so a listener reacting to the signal may start another
			// Load.
			_loadingVideo = false;
			SetIsLoaded(true);
		}
		
		#endregion

		#region Callbacks

		private void HandleRewardVideoStarted()
		{
			_screenBlocker = MockUtils.ShowBlockingOverlay(new Color(0, 0, 0, 0.7f));
			_showingVideo = true;

			// The loaded state is dropped as soon as the video starts, so a reload can begin while
			// the overlay is still up.
			_loadedTag = null;
			SetIsLoaded(false);
		}

		private void HandleRewardVideoRewarded()
		{
			Destroy(_screenBlocker);
			_showingVideo = false;

			// For example, after ShowIfReady("gems"), pressing Video Watched dispatches ("gems",
			// true).
			if (_onVideoWatchResultSignal != null)
				_onVideoWatchResultSignal.Dispatch(_watchingVideoID, true);

			_watchingVideoID = null;

			if (ReloadAfterShown)
				Load(null);
		}

		private void HandleRewardVideoClosed()
		{
			Destroy(_screenBlocker);
			_showingVideo = false;

			// Dispatches false only when a video ID is pending, so a null ID passed to ShowIfReady
			// produces no result.
			if (_onVideoWatchResultSignal != null && _watchingVideoID != null)
				_onVideoWatchResultSignal.Dispatch(_watchingVideoID, false);

			_watchingVideoID = null;

			if (ReloadAfterShown)
				Load(null);
		}

		#endregion
	}
}

/*
 * Drives the shared Google Mobile Ads rewarded video object. It preloads a video, shows it for a
 * caller-chosen video ID and reports back whether that ID earned its reward. Start takes the SDK
 * instance and subscribes seven event handlers once. The handlers only set flags, and Update
 * replays those flags as Delayed handlers on the game loop in a fixed order. The ID given to
 * ShowIfReady is held in _watchingVideo until the reward or close is handled. It is sent through
 * OnVideoWatchResultSignal with true for a reward or false for a skip. OnDestroy unsubscribes
 * everything so the shared instance keeps no handlers from a destroyed component.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using DorlaVia.Adverts;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Adverts.AdMob
{
	public class AdMobRewardedVideoAds : MonoBehaviour, IRewardedVideoAds
	{
		public string AndroidUnitID;
		public string IOSUnitID;
		/// <summary>
		/// Set to true by a handled load failure. Nothing shown here sets it back to false.
		/// </summary>
		public bool FailedToLoadAd { get; private set; }

		private Signal<bool> _onVideoLoadedChangeSignal;
		/// <summary>
		/// Carries the video ID passed to ShowIfReady and whether the reward was earned.
		/// </summary>
		private Signal<string, bool> _onVideoWatchResultSignal;
		private Signal _onFailedToLoadAdSignal;

		#region Access

		public Signal<bool> OnVideoLoadedChangeSignal
		{
			get
			{
				// Each signal is created on the first read, and the Delayed handlers skip dispatch
				// when it is still null.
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

		public Signal OnFailedToLoadAdSignal
		{
			get
			{
				if (_onFailedToLoadAdSignal == null)
					_onFailedToLoadAdSignal = new Signal();
				return _onFailedToLoadAdSignal;
			}
		}

		#endregion

		[Header("Loading")]
		public bool AutoPreload = true;
		public int AutoPreloadDelay = 5;
		public bool ReloadAfterShown = true;
		public bool TryLoadOnFailedShowRequest;

		/// <summary>
		/// Holds the ID of the video being shown, or null when none is shown. ShowIfReady refuses a
		/// second show while this is set, and the close handler uses it to tell a skip from a close
		/// after a reward.
		/// </summary>
		private string _watchingVideo;

		/// <summary>
		/// Set when LoadAd is issued and cleared by the handled loaded or failed event, so
		/// overlapping requests are dropped.
		/// </summary>
		private bool _loadingVideo;
		private RewardBasedVideoAd _rewardBasedVideo;
		/// <summary>
		/// Guards against subscribing twice to the shared instance. OnDestroy resets it after
		/// removing the handlers.
		/// </summary>
		private bool _rewardBasedEventHandlersSet;

		#region Lifetime

		private void Start()
		{
			// RewardBasedVideoAd.Instance is the SDK's single shared object, so handlers added
			// here must be removed in OnDestroy.
			_rewardBasedVideo = RewardBasedVideoAd.Instance;

			if (!_rewardBasedEventHandlersSet)
			{
				_rewardBasedVideo.OnAdLoaded             += HandleRewardBasedVideoLoaded;
				_rewardBasedVideo.OnAdFailedToLoad       += HandleRewardBasedVideoFailedToLoad;
				_rewardBasedVideo.OnAdOpening            += HandleRewardBasedVideoOpened;
				_rewardBasedVideo.OnAdStarted            += HandleRewardBasedVideoStarted;
				_rewardBasedVideo.OnAdRewarded           += HandleRewardBasedVideoRewarded;
				_rewardBasedVideo.OnAdClosed             += HandleRewardBasedVideoClosed;
				_rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
				_rewardBasedEventHandlersSet = true;
			}

			if (AutoPreload)
				StartCoroutine(DelayedLoad(AutoPreloadDelay));
		}

		private IEnumerator DelayedLoad(float time)
		{
			yield return new WaitForSeconds(time);
			Load();
		}

		private bool _callbackTrigger;
		private bool _onVideoLoadedTriggered;
		private bool _onVideoFailedToLoadTriggered;
		private bool _onVideoOpenedTriggered;
		private bool _onVideoStartedTriggered;
		private bool _onVideoRewardedTriggered;
		private bool _onVideoClosedTriggered;
		private bool _onVideoLeftApplicationTriggered;
		/// <summary>
		/// The handling order means a reward and a close arriving in the same frame are reported as
		/// a reward. Rewarded runs first and clears _watchingVideo, so Closed then dispatches
		/// nothing.
		/// </summary>
		private void Update()
		{
			if (_callbackTrigger)
			{
				// Reset before the flags are handled, so a callback arriving meanwhile sets it again.
				_callbackTrigger = false;

				if (_onVideoLoadedTriggered)
				{
					DelayedHandleRewardBasedVideoLoaded();
					_onVideoLoadedTriggered = false;
				}

				if (_onVideoFailedToLoadTriggered)
				{
					DelayedHandleRewardBasedVideoFailedToLoad();
					_onVideoFailedToLoadTriggered = false;
				}

				if (_onVideoOpenedTriggered)
				{
					DelayedHandleRewardBasedVideoOpened();
					_onVideoOpenedTriggered = false;
				}

				if (_onVideoStartedTriggered)
				{
					DelayedHandleRewardBasedVideoStarted();
					_onVideoStartedTriggered = false;
				}

				if (_onVideoRewardedTriggered)
				{
					DelayedHandleRewardBasedVideoRewarded();
					_onVideoRewardedTriggered = false;
				}

				if (_onVideoClosedTriggered)
				{
					DelayedHandleRewardBasedVideoClosed();
					_onVideoClosedTriggered = false;
				}

				if (_onVideoLeftApplicationTriggered)
				{
					DelayedHandleRewardBasedVideoLeftApplication();
					_onVideoLeftApplicationTriggered = false;
				}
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

			if (_onFailedToLoadAdSignal != null)
			{
				_onFailedToLoadAdSignal.RemoveListenerAll();
				_onFailedToLoadAdSignal = null;
			}

			if (_rewardBasedVideo != null)
			{
				// Each handler added in Start is removed here. Without this, the shared instance
				// would go on calling into a destroyed component.
				_rewardBasedVideo.OnAdLoaded             -= HandleRewardBasedVideoLoaded;
				_rewardBasedVideo.OnAdFailedToLoad       -= HandleRewardBasedVideoFailedToLoad;
				_rewardBasedVideo.OnAdOpening            -= HandleRewardBasedVideoOpened;
				_rewardBasedVideo.OnAdStarted            -= HandleRewardBasedVideoStarted;
				_rewardBasedVideo.OnAdRewarded           -= HandleRewardBasedVideoRewarded;
				_rewardBasedVideo.OnAdClosed             -= HandleRewardBasedVideoClosed;
				_rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
				_rewardBasedVideo = null;

				_rewardBasedEventHandlersSet = false;
			}
		}

		#endregion

		#region Rewarded Video

		/// <summary>
		/// Skips the request while one is in flight, while a video is already loaded, or while
		/// AdMobAdverts.AdRequest is null.
		/// </summary>
		public void Load(string adTag = null)
		{
			if (_loadingVideo)
				return;

			if (IsLoaded(adTag))
			{
				Debug.LogWarning("[AdMobAds] Video already loaded");
				return;
			}

			if (AdMobAdverts.AdRequest == null)
			{
				Debug.LogWarning("[AdMobAds] AdRequest is not setup by parent AdmobAdverts script (ads probably turned off) - will not load ad");
				return;
			}

			_loadingVideo = true;

			string unitId = Application.platform == RuntimePlatform.IPhonePlayer ? IOSUnitID : AndroidUnitID;

			// The result arrives as OnAdLoaded or OnAdFailedToLoad and is handled a frame later by
			// the Delayed handlers.
			_rewardBasedVideo.LoadAd(AdMobAdverts.AdRequest, unitId);
		}

		/// <summary>
		/// For example, ShowIfReady("coins") stores "coins" and shows the video. A later reward
		/// dispatches ("coins", true), and a close without a reward dispatches ("coins", false).
		/// </summary>
		public bool ShowIfReady(string uniqueVideoID, string adTag = null)
		{
			// Both a loaded video and no video in progress are required. Otherwise it returns
			// false, after an optional Load.
			if (IsLoaded(adTag) && _watchingVideo == null)
			{
				_watchingVideo = uniqueVideoID;
				_rewardBasedVideo.Show();
				return true;
			}

			if (TryLoadOnFailedShowRequest)
				Load(adTag);

			return false;
		}

		public bool IsLoaded(string adTag = null)
		{
			// Reads the loaded state straight from the SDK instance. The adTag is not used.
			return _rewardBasedVideo.IsLoaded();
		}

		#endregion

		#region Callbacks

		private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
		{
			// SDK callbacks may arrive off the main loop, so only flags are written here.
			_onVideoLoadedTriggered = _callbackTrigger = true;
		}

		private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
			_onVideoFailedToLoadTriggered = _callbackTrigger = true;
		}

		private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
		{
			_onVideoOpenedTriggered = _callbackTrigger = true;
		}

		private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
		{
			_onVideoStartedTriggered = _callbackTrigger = true;
		}

		private void HandleRewardBasedVideoRewarded(object sender, Reward args)
		{
			_onVideoRewardedTriggered = _callbackTrigger = true;
		}

		private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
		{
			_onVideoClosedTriggered = _callbackTrigger = true;
		}

		private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
		{
			_onVideoLeftApplicationTriggered = _callbackTrigger = true;
		}

		private void DelayedHandleRewardBasedVideoLoaded()
		{
			_loadingVideo = false;

			// Sends the state re-read from the SDK when the event is handled.
			if (_onVideoLoadedChangeSignal != null)
				_onVideoLoadedChangeSignal.Dispatch(IsLoaded());
		}

		private void DelayedHandleRewardBasedVideoFailedToLoad()
		{
			_loadingVideo = false;
			// The loading flag is cleared so a later Load can retry. No retry is started here.
			FailedToLoadAd = true;

			if (_onFailedToLoadAdSignal != null)
				_onFailedToLoadAdSignal.Dispatch();
		}

		private void DelayedHandleRewardBasedVideoOpened()
		{
		}

		private void DelayedHandleRewardBasedVideoStarted()
		{
		}

		private void DelayedHandleRewardBasedVideoRewarded()
		{
			if (_onVideoWatchResultSignal != null)
				_onVideoWatchResultSignal.Dispatch(_watchingVideo, true);

			// Cleared so the close event that follows dispatches no second, false result for the
			// same video.
			_watchingVideo = null;

			// Both the reward and the close handler call Load. After the first request starts,
			// _loadingVideo makes the second call return at once.
			if (ReloadAfterShown)
				Load(null);
		}

		private void DelayedHandleRewardBasedVideoClosed()
		{
			// Dispatches false only if no reward has already been reported for the current video.
			if (_onVideoWatchResultSignal != null && _watchingVideo != null)
				_onVideoWatchResultSignal.Dispatch(_watchingVideo, false);

			_watchingVideo = null;

			if (ReloadAfterShown)
				Load(null);
		}

		private void DelayedHandleRewardBasedVideoLeftApplication()
		{
		}

		#endregion
	}
}

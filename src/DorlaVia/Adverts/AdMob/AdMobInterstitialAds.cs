/*
 * Wraps one Google Mobile Ads interstitial so the game can preload it, show it when ready, and
 * hear through signals when its loaded state changes or it closes. Start builds the ad, subscribes
 * to its five SDK events and may queue a delayed first Load. The SDK handlers only raise flags.
 * Update turns those flags into the Delayed handlers on the next frame, where the loading flag is
 * cleared, signals are dispatched and, after a close, the next ad is requested. OnDestroy releases
 * the ad and every signal listener.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using DorlaVia.Adverts;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Adverts.AdMob
{
	public class AdMobInterstitialAds : MonoBehaviour, IInterstitialAds
	{
		public string AndroidUnitID;
		public string IOSUnitID;

		[Header("Loading")]
		public bool AutoPreload = true;
		/// <summary>
		/// Number of seconds Start waits before the first automatic Load, when AutoPreload is on.
		/// </summary>
		public int AutoPreloadDelay = 5;
		public bool ReloadAfterShown = true;
		/// <summary>
		/// When true, a ShowIfReady call that finds no loaded ad starts a Load, so a later call can
		/// succeed.
		/// </summary>
		public bool TryLoadOnFailedShowRequest;

		private Signal<bool> _onInterstitialLoadedChangeSignal;
		private Signal _onInterstitialClosedSignal;

		/// <summary>
		/// Set when LoadAd is issued and cleared only when the loaded or failed callback is handled
		/// in Update. Until then, further Load calls return at once.
		/// </summary>
		private bool _loadingInterstitial;
		private InterstitialAd _interstitial;

		#region Access

		public Signal<bool> OnInterstitialLoadedChangeSignal
		{
			// The signal is created on the first read. The Delayed handlers dispatch only if it
			// exists, so a signal that nobody has read never fires.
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

		#region Lifetime

		private void Start()
		{
			string unitId = Application.platform == RuntimePlatform.IPhonePlayer ? IOSUnitID : AndroidUnitID;

			// Load refuses to run until this ad object exists, so a Load before Start only logs an
			// error.
			_interstitial = new InterstitialAd(unitId);

			_interstitial.OnAdLoaded += HandleOnAdLoaded;
			_interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
			_interstitial.OnAdOpening += HandleOnAdOpening;
			_interstitial.OnAdClosed += HandleOnAdClosed;
			_interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

			if (AutoPreload)
				StartCoroutine(DelayedLoad(AutoPreloadDelay));
		}

		private IEnumerator DelayedLoad(float time)
		{
			yield return new WaitForSeconds(time);
			Load();
		}

		private bool _callbackTrigger;
		private bool _onAdLoadedTriggered;
		private bool _onAdFailedToLoadTriggered;
		private bool _onAdOpeningTriggered;
		private bool _onAdClosedTriggered;
		private bool _onAdLeavingApplicationTriggered;
		/// <summary>
		/// Each SDK event only sets its own flag and the master flag. Here they are handled in this
		/// fixed order. If the same event arrives twice before a frame runs, it is handled once.
		/// </summary>
		private void Update()
		{
			if (_callbackTrigger)
			{
				// Reset before the flags are handled, so a callback arriving meanwhile sets it again.
				_callbackTrigger = false;

				if (_onAdLoadedTriggered)
				{
					DelayedHandleOnAdLoaded();
					_onAdLoadedTriggered = false;
				}

				if (_onAdFailedToLoadTriggered)
				{
					DelayedHandleOnAdFailedToLoad();
					_onAdFailedToLoadTriggered = false;
				}

				if (_onAdOpeningTriggered)
				{
					DelayedHandleOnAdOpening();
					_onAdOpeningTriggered = false;
				}

				if (_onAdClosedTriggered)
				{
					DelayedHandleOnAdClosed();
					_onAdClosedTriggered = false;
				}

				if (_onAdLeavingApplicationTriggered)
				{
					DelayedHandleOnAdLeavingApplication();
					_onAdLeavingApplicationTriggered = false;
				}
			}
		}

		private void OnDestroy()
		{
			// Nulling the signals means a later read of a property builds a fresh, empty signal
			// rather than one with stale listeners.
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

			if (_interstitial != null)
			{
				_interstitial.Destroy();
				_interstitial = null;
			}
		}

		#endregion

		/// <summary>
		/// Returns without requesting when a load is already in flight, the ad is missing, an ad is
		/// already loaded, or AdMobAdverts.AdRequest is null.
		/// </summary>
		public void Load(string adTag = null)
		{
			if (_loadingInterstitial)
				return;

			if (_interstitial == null)
			{
				Debug.LogError("[AdMobAds] Interstitial NOT initialized");
				return;
			}

			if (_interstitial.IsLoaded())
			{
				Debug.LogWarning("[AdMobAds] Interstitial already loaded");
				return;
			}

			if (AdMobAdverts.AdRequest == null)
			{
				Debug.LogWarning("[AdMobAds] AdRequest is not setup by parent AdmobAdverts script (ads probably turned off) - will not load ad");
				return;
			}

			_loadingInterstitial = true;

			// The outcome comes back through HandleOnAdLoaded or HandleOnAdFailedToLoad, which end
			// the loading state on the next frame.
			_interstitial.LoadAd(AdMobAdverts.AdRequest);
		}

		/// <summary>
		/// Returns true only when Show was called. The adTag is only passed on, because IsLoaded
		/// ignores it for this ad.
		/// </summary>
		public bool ShowIfReady(string adTag = null)
		{
			if (IsLoaded(adTag))
			{
				_interstitial.Show();
				return true;
			}

			if (TryLoadOnFailedShowRequest)
				Load(adTag);

			return false;
		}

		public bool IsLoaded(string adTag = null)
		{
			return _interstitial != null && _interstitial.IsLoaded();
		}

		#region Callbacks

		private void HandleOnAdLoaded(object sender, EventArgs args)
		{
			// May run outside the main loop, so it touches nothing but flags.
			_onAdLoadedTriggered = _callbackTrigger = true;
		}

		private void HandleOnAdFailedToLoad(object sender, EventArgs args)
		{
			_onAdFailedToLoadTriggered = _callbackTrigger = true;
		}

		private void HandleOnAdOpening(object sender, EventArgs args)
		{
			_onAdOpeningTriggered = _callbackTrigger = true;
		}

		private void HandleOnAdClosed(object sender, EventArgs args)
		{
			_onAdClosedTriggered = _callbackTrigger = true;
		}

		private void HandleOnAdLeavingApplication(object sender, EventArgs args)
		{
			_onAdLeavingApplicationTriggered = _callbackTrigger = true;
		}

		private void DelayedHandleOnAdLoaded()
		{
			_loadingInterstitial = false;

			// Sends the state re-read from the SDK at handling time, rather than assuming true.
			if (_onInterstitialLoadedChangeSignal != null)
				_onInterstitialLoadedChangeSignal.Dispatch(IsLoaded());
		}

		private void DelayedHandleOnAdFailedToLoad()
		{
			// Only the loading flag is reset, so the next Load call, whether manual or from
			// ShowIfReady, can try again.
			_loadingInterstitial = false;
		}

		private void DelayedHandleOnAdOpening()
		{
		}

		private void DelayedHandleOnAdClosed()
		{
			if (_onInterstitialClosedSignal != null)
				_onInterstitialClosedSignal.Dispatch();

			if (ReloadAfterShown)
				Load(null);
		}

		private void DelayedHandleOnAdLeavingApplication()
		{
		}

		#endregion
	}
}

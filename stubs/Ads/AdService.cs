// Stand-in internals for the ad SDKs (not an SDK API): the plain ad service behind the stand-in ad
// objects. An ad loads on the next frame when the network is reachable (Stubs.Engine.Network) and is
// used up when shown; a rewarded ad pays the reward set here.
using System;
using Stubs.Engine;

namespace Stubs.Ads
{
    public static class AdService
    {
        /// <summary>The reward type a watched rewarded video reports.</summary>
        public static string RewardType = "reward";

        /// <summary>The reward amount a watched rewarded video reports.</summary>
        public static double RewardAmount = 1;

        /// <summary>How many ads have been shown (all kinds).</summary>
        public static int ShownCount { get; internal set; }
    }

    /// <summary>One ad slot: loads, is shown once, then must load again.</summary>
    internal sealed class StandInAd
    {
        private readonly string _kind;
        private bool _loading;
        private bool _destroyed;

        public StandInAd(string kind)
        {
            _kind = kind;
        }

        public bool IsLoaded { get; private set; }

        public void Load(string adUnitId, Action loaded, Action<string> failed)
        {
            if (_destroyed || _loading)
            {
                return;
            }
            _loading = true;
            FrameQueue.Post(() =>
            {
                _loading = false;
                if (_destroyed)
                {
                    return;
                }
                if (!Network.Reachable)
                {
                    UnityEngine.Debug.Log("[Ads] " + _kind + " '" + adUnitId + "' failed to load: no network");
                    failed("Network Error");
                    return;
                }
                IsLoaded = true;
                UnityEngine.Debug.Log("[Ads] " + _kind + " '" + adUnitId + "' loaded");
                loaded();
            });
        }

        /// <summary>Uses the loaded ad for a show; false when none is loaded.</summary>
        public bool TakeForShow()
        {
            if (!IsLoaded || _destroyed)
            {
                return false;
            }
            IsLoaded = false;
            AdService.ShownCount++;
            UnityEngine.Debug.Log("[Ads] " + _kind + " shown and watched");
            return true;
        }

        public void Destroy()
        {
            _destroyed = true;
            IsLoaded = false;
        }
    }
}

using System;
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Adverts;
using Assets.Scripts.Windows.Extensions;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// What the after-level windows share: the match's result and the interstitial shown when
    /// the player goes on.
    /// </summary>
    public abstract class AfterLevelBaseController : WindowControllerExtended
    {
        protected MatchManager.Result _result;

        /// <summary>
        /// The window's opening takes a frame (its appear animation), so its displays have started
        /// (and set their first state) before OnWindowOpened sets them up for the match.
        /// </summary>
        public override void WindowOpeningHandler(Action onOpened)
        {
            StartCoroutine(OpenNextFrame(onOpened));
        }

        private IEnumerator OpenNextFrame(Action onOpened)
        {
            yield return null;
            base.WindowOpeningHandler(onOpened);
        }

        /// <summary>
        /// Interstitials begin only once MatchesPlayed exceeds the threshold: with a threshold of
        /// 3 they start from the 4th match.
        /// </summary>
        protected void ShowAd()
        {
            if (GlobalData.StatsData.MatchesPlayedTotal > AAdsManager.Instance.MatchesPlayedForInterstitial)
            {
                AAdsManager.Instance.ShowInterstitialIfReady("AfterLevel");
            }
        }
    }
}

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

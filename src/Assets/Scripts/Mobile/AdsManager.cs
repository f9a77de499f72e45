/*
 * Adapts the priority ads manager to the game: sound is muted for an ad only if it was not muted
 * already, only that muting is undone, and rewarded videos count as off when application data says
 * so. AfterLevelVideoReward is the after-match video button. Its reward pays out the shown
 * currency again, doubles the shown amount, grants skip-ad credit and logs the watch.
 */
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.Adverts;
using UnityEngine;

namespace Assets.Scripts.Mobile
{
  public class AdsManager : PriorityAdsManager
  {
    /// <summary>
    /// Records whether sound was already muted when the ad began, so unmuting leaves an existing
    /// mute in place.
    /// </summary>
    private bool _wasMuted;

    //--- Mute/Unnute calls -------------------------------------------------------------------------

    public override void MuteSoundsAndMusic()
    {
      _wasMuted = SoundManager.IsMuted();
      if (!_wasMuted)
      {
        SoundManager.Mute(true);
      }
    }

    public override void UnmuteSoundsAndMusic()
    {
      if (!_wasMuted)
      {
        SoundManager.Mute(false);
      }
    }

    //-----------------------------------------------------------------------------------------------

    public override bool IsRewardedVideoTurnedOff
    {
      get { return ApplicationData.VideoAdsOff; }
    }
  }

  public class AfterLevelVideoReward : VideoRewardButton
  {
    public int NumOfMatchesRequired;

    public bool hide;

    public override bool CanBeActivated()
    {
      // The button is offered only while auto-activation is allowed, no reward has been taken and
      // hide is off.
      if (!AutoActivateSelfAllowed || _rewarded || hide)
      {
        return false;
      }

      return base.CanBeActivated();
    }

    public override void ActivateIfReady(bool reset)
    {
      AutoActivateSelfAllowed = true;

      // Disables the OnClick callback
      onClickDisable = true;

      // onClickDisable was set just above, so SetInteractable(true) always runs here.
      if(onClickDisable)
      {
        SetInteractable(true);
      }

      base.ActivateIfReady(reset);
    }

    [ContextMenu("OnDebugRewarded")]
    public void DebugReward()
    {
    }

    protected override void UpdateVideoButton(bool selfActivate = false)
    {
      if (CanBeActivated())
      { 
        if (VideoButton)
        {
          VideoButton.gameObject.SetActive(true);
        }
      }
      else
      {
        if (VideoButton)
        {
          VideoButton.gameObject.SetActive(false);
        }
      }
    }

    protected override void OnRewarded()
    {
      base.OnRewarded();

      if (CurrencyDisplay)
      {
        Assets.Scripts.Core.Dough.Currency.Instance.AddCurrency(CurrencyDisplay.CurrentCurrencyID, CurrencyDisplay.Amount);
        // Adds the current amount once more, then shows double; a display of 50 grants 50 more and
        // then reads 100.
        CurrencyDisplay.SetCurrency(2 * CurrencyDisplay.Amount);
      }

      // Skip-ad credit grows by AddSkipAdOnWatch up to MaxSkippedAds; with 4 stored, 2 added and a
      // cap of 5, it becomes 5.
      ApplicationDataTemporary.SkipAd = Mathf.Min(ApplicationDataTemporary.SkipAd + ApplicationDataLoaded.AddSkipAdOnWatch, ApplicationDataLoaded.MaxSkippedAds);
      DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.UseVideoAdDouble();
      // Logged as AfterLevelSkipAd when the level screen is current, otherwise as AfterLevelNoAds.
      Assets.Scripts.Utils.Firebase.FirebaseManager.LogVideoAdWatch(Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == Assets.Scripts.Core.View.Screen.ScreenIDs.LEVEL_SCREEN ? Assets.Scripts.Utils.Firebase.FirebaseManager.VideoAdWatchContext.AfterLevelSkipAd : Assets.Scripts.Utils.Firebase.FirebaseManager.VideoAdWatchContext.AfterLevelNoAds);
    }
  }
}

/*
 * Shows a season's earned stars against the most it can award, and redraws whenever that season's
 * star requirement raises its progress event. SetProgressDisplay binds a season: it drops the old
 * subscription, subscribes to the new season and redraws. OnDestroy drops the subscription.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen
{
  public class CampaignProgressDisplay : MonoBehaviour
  {
    [Space(5)]
    public Text UnlockedStarsText;
    public Text RequiredStarsText;

    private ASeason _season;

    /// <summary>
    /// Stars one match can award; the maximum shown is the match count times this value, e.g. 10
    /// matches × 3 = 30.
    /// </summary>
    public int StarsPerLevel = 3;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnDestroy()
    {
      Unlink();
    }

    public void SetProgressDisplay(ASeason season)
    {
      Unlink();
      Link(season);
      UpdateView();
    }

    private void OnProgressChange()
    {
      UpdateView();
    }

    private void Link(ASeason season)
    {
      // With a null season nothing stays linked, so UpdateView then returns without changing the
      // texts.
      if (season == null)
      {
        return;
      }

      _season = season;
      SeasonStarRequirement seasonStarRequirement = _season.CompletionSeasonRequirement;
      seasonStarRequirement.OnProgressEvent += OnProgressChange;
    }

    private void Unlink()
    {
      if (_season != null)
      {
        SeasonStarRequirement seasonStarRequirement = _season.CompletionSeasonRequirement;
        seasonStarRequirement.OnProgressEvent -= OnProgressChange;
        _season = null;
      }
    }

    void UpdateView()
    {
      if (_season == null)
      {
        return;
      }


      if (UnlockedStarsText != null)
      {
          UnlockedStarsText.text = _season.GetNumberOfUnlockedStars().ToString();
      }

      if (RequiredStarsText != null)
      {
        RequiredStarsText.text = (_season.GetNumOfMatches() * StarsPerLevel).ToString();
      }
    }
  }
}

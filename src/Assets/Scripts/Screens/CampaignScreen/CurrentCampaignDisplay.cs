/*
 * Fills the header for the season on a given scroller page: its 1-based number, cup icon and star
 * progress, plus a check mark for seasons that come before the last unlocked one.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen
{
  public class CurrentCampaignDisplay : MonoBehaviour
  {
    public Text CampaignNumText;
    public CampaignProgressDisplay StarsDisplay;
    public Image CupImage;
    public Image OkImage;

    public void SetupCampaignDisplay(int scrollerPage)
    {
      if (CampaignNumText != null)
      {
        CampaignNumText.text = (scrollerPage + 1).ToString();
      }

      ASeason season = SoccerCampaignsManager.Instance.GetSeason(scrollerPage);

      if (CupImage != null)
      {
        CupImage.sprite = season.SeasonIcon;
      }

      if (StarsDisplay != null)
      {
        StarsDisplay.SetProgressDisplay(season);
      }

      if (OkImage != null)
      {
        // Shown only when the last unlocked season's index is above this page; e.g. with the last
        // unlocked season at index 2, pages 0 and 1 get the mark and page 2 does not.
        OkImage.gameObject.SetActive(SoccerCampaignsManager.Instance.GetSeasonIndex(SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID()) > scrollerPage);
      }
    }

  }
}

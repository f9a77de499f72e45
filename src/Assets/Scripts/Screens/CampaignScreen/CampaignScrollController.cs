/*
 * Keeps the campaign screen's horizontal season scroller in step with campaign data, treating the
 * order of SeasonControllers as the page order. The scroller is capped at the leading run of
 * unlocked seasons. The match currently played is marked on its season controller. A requirement
 * badge is placed on the last unlocked season to show what unlocks the next one. Page changes
 * update the season name and the CurrentCampaignDisplay. Listeners on the campaigns manager are
 * added in OnEnable and removed in OnDisable, and data changes re-run the matching updates.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using ChangeType = Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Graphic;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Assets.Scripts.Screens.CampaignScreen
{
  public class CampaignScrollController : MonoBehaviour
  {
    public Text SelectedCampaignText;
    public HorizontalScrollSnap Scroller;
    public RectTransform PagesContainer;
    public SeasonController[] SeasonControllers;

    [Space(10)]
    public MatchRequirementDisplay MatchRequirementDisplay;

    public CurrentCampaignDisplay CurrentCampaignDisplay;

    public int PageWidth = 1280;

    /// <summary>
    /// Season whose controller currently shows a selected match, so the next selection can clear it
    /// first.
    /// </summary>
    private string _currentSelectedCampaignID = null;
    /// <summary>
    /// -1 equals no page index, so the first page reported to OnScrollerPageChange passes its
    /// check.
    /// </summary>
    private int _currentPage = -1;

    void Awake()
    {
      // Hooked once in Awake, unlike the manager listeners, which follow enable and disable.
      Scroller.OnSelectionPageChangedEvent.AddListener(OnScrollerPageChange);

      // A missing or empty last campaign ID, or one with no matching controller, leaves the
      // scroller where it is.
      JumpToLastPlayedCampaign();
    }

    void OnEnable()
    {
      SoccerCampaignsManager.Instance.SignalOnSeasonSelected.AddListener(JumpToCampaign);
      SoccerCampaignsManager.Instance.OnDataChangeEvent += OnCampaignsDataChange;

      UpdateScrollerSize();
      UpdateMatchSelection();
      UpdateRequirementDisplay();
    }

    void OnDisable()
    {
      if (SoccerCampaignsManager.Instance != null)
      {
        SoccerCampaignsManager.Instance.SignalOnSeasonSelected.RemoveListener(JumpToCampaign);
        SoccerCampaignsManager.Instance.OnDataChangeEvent -= OnCampaignsDataChange;
      }
    }

    public void JumpToLastPlayedCampaign()
    {
      string campaignID = Data.GlobalData.CampaignGlobalData.LastCampID;
      if (!string.IsNullOrEmpty(campaignID))
      {
        int page = GetPageForCampaignID(campaignID);
        if (page >= 0)
        {
          Scroller.GoToScreen(page);
          Scroller.UpdateLayout();
        }
      }
    }

    public void JumpToCampaign(string campaignID)
    {
      int page = GetPageForCampaignID(campaignID);
      if (page >= 0)
      {
        Scroller.GoToScreen(page);
        Scroller.UpdateLayout();
      }
    }

    /// <summary>
    /// Linear search by ID; returns null when the array is unset or no controller matches.
    /// </summary>
    private SeasonController GetCampaignController(string campaignID)
    {
      if (SeasonControllers != null)
      {
        for (int i = 0; i < SeasonControllers.Length; i++)
        {
          SeasonController campaign = SeasonControllers[i];
          if (campaign.UniqueID.Value == campaignID)
          {
            return campaign;
          }
        }
      }

      return null;
    }

    private void UpdateMatchSelection()
    {
      string campID, matchID;
      SoccerCampaignsManager.Instance.GetCurrentMatch(out campID, out matchID);

      SetMatchSelection(campID, matchID);
    }

    /// <summary>
    /// Clears the previous selection before setting the new one, so at most one season controller
    /// shows a selected match. An empty match ID only clears.
    /// </summary>
    private void SetMatchSelection(string campaignID, string matchID)
    {
      if (_currentSelectedCampaignID != null)
      {
        SeasonController campaign = GetCampaignController(_currentSelectedCampaignID);
        if (campaign != null)
        {
          campaign.SelectedMatchID = null;
        }
      }

      if (!string.IsNullOrEmpty(matchID))
      {
        SeasonController campaign = GetCampaignController(campaignID);
        if (campaign != null)
        {
          campaign.SelectedMatchID = matchID;
          _currentSelectedCampaignID = campaignID;
        }
      }
    }

    /// <summary>
    /// The index in SeasonControllers is the scroller page; -1 means the ID was not found.
    /// </summary>
    private int GetPageForCampaignID(string campaignID)
    {
      for (int i = 0; i < SeasonControllers.Length; i++)
      {
        SeasonController campaign = SeasonControllers[i];
        if (campaignID == campaign.UniqueID.Value)
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Reads SeasonControllers[page] directly, so page must be below the array length.
    /// </summary>
    private void OnScrollerPageChange(int page)
    {
      if (_currentPage != page)
      {

        if (SelectedCampaignText != null)
        {
          ASeason selectedSeason = SoccerCampaignsManager.Instance.GetSeason(SeasonControllers[page].UniqueID.Value);
          if (selectedSeason != null)
          {
            SelectedCampaignText.text = selectedSeason.SeasonName;
          }
        }

        if (CurrentCampaignDisplay != null)
        {
          CurrentCampaignDisplay.SetupCampaignDisplay(page);
        }
      }
    }

    /// <summary>
    /// Counts unlocked seasons from the start and stops at the first locked one, so unlocked
    /// seasons after it stay out of reach. Seasons the manager cannot find are skipped with a
    /// warning and do not end the count. Example: unlocked, unlocked, locked, unlocked gives 2
    /// pages.
    /// </summary>
    private void UpdateScrollerSize()
    {
      int pageNumber = 0;

      for (int i = 0; i < SeasonControllers.Length; ++i)
      {
        ASeason setup = SoccerCampaignsManager.Instance.GetSeason(SeasonControllers[i].UniqueID.Value);
        if (setup == null)
        {
          Debug.LogWarningFormat("[CampaignScrollController] Unable to get Season \"{0}\" from ACampaignsManager.MainManager",
              SeasonControllers[i].UniqueID.Value);
          continue;
        }

        bool isUnlocked = setup.IsUnlocked;

        if (isUnlocked)
        {
          pageNumber++;
        }
        else
        {
          break;
        }
      }

      Scroller.MaxPages = pageNumber;
    }

    /// <summary>
    /// Walks forward from the second controller, keeping the last unlocked one found, until a
    /// locked season is met. The badge needs at least two controllers.
    /// </summary>
    private void UpdateRequirementDisplay()
    {
      if (MatchRequirementDisplay == null || SeasonControllers.Length < 2)
      {
        return;
      }

      SeasonController unlockedController = SeasonControllers[0];
      if (unlockedController == null)
      { 
        return;
      }

      ASeason lockedSetup = null;

      for (int i = 1; i < SeasonControllers.Length; i++)
      {
        lockedSetup = ACampaignsManager.MainManager.GetSeason(SeasonControllers[i].UniqueID.Value);
        if (lockedSetup == null)
        {
          Debug.LogWarningFormat("[CampaignScrollController] Unable to get CampaignSetup \"{0}\" from CampaignsManager",
            SeasonControllers[i].UniqueID.Value);
          continue;
        }

        if (!lockedSetup.IsUnlocked)
        {
          break;
        }
        else
        {
          unlockedController = SeasonControllers[i];
        }
      }

      // lockedSetup holds the last season looked up, and it is locked only when the loop stopped
      // on the break. If every season is unlocked, or the last lookup failed, the badge is hidden.
      if (lockedSetup != null && !lockedSetup.IsUnlocked)
      {
        MatchRequirementDisplay.gameObject.SetActive(true);
        // The badge moves under the view of the last unlocked controller found before the locked
        // season, and it shows that season's first match. Passing false to SetParent keeps the
        // badge's local layout under its new parent.
        MatchRequirementDisplay.transform.SetParent(unlockedController.View.transform, false);
        MatchRequirementDisplay.SetMatch(lockedSetup.UniqueID.Value, CampaignMatchIDs.ToString(CampaignMatchIDs.ID.CampMatch1));
      }
      else
      {
        MatchRequirementDisplay.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Unlock changes resize the scroller and refresh the match marker, star changes refresh the
    /// badge, and ALL does both.
    /// </summary>
    private void OnCampaignsDataChange(ChangeType.CampaignGlobalChangeType globalChangeType)
    {
      if (globalChangeType == ChangeType.CampaignGlobalChangeType.CampaignUnlock ||
          globalChangeType == ChangeType.CampaignGlobalChangeType.ALL)
      {
        UpdateScrollerSize();
        UpdateMatchSelection();
      }
      else if (globalChangeType == ChangeType.CampaignGlobalChangeType.MatchUnlock)
      {
        UpdateScrollerSize();
        UpdateMatchSelection();
      }

      if (globalChangeType == ChangeType.CampaignGlobalChangeType.SeasonStars ||
          globalChangeType == ChangeType.CampaignGlobalChangeType.TotalStars ||
          globalChangeType == ChangeType.CampaignGlobalChangeType.ALL)
      {
        UpdateRequirementDisplay();
      }
    }

    private SeasonMatchController GetMatchController(string campaignID, string matchID)
    {
      SeasonController campaignController = null;
      SeasonMatchController matchController = null;

      if (campaignID != null)
      {
        campaignController = GetCampaignController(campaignID);
      }
      if (campaignController != null)
      {
        matchController = campaignController.GetMatchController(matchID);
      }

      return matchController;
    }
  }
}

/*
 * One match tile in a season list, made of star toggles, a level number, a background with several
 * states and a click button. While the tile is enabled, the button's onClick is forwarded to
 * OnClickEvent. SetStars(int) also passes the star count to the background, so the background
 * sprite follows the lit stars.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Graphic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
  public class SeasonMatchView : ToggleImageArray, ICampaignMatchDisplay
  {
    public MatchBackgrounDisplay StadiumBkg;
    public Text LevelNumberText;
    public Button Button;

    private event System.Action ClickEvent;
    /// <summary>
    /// Property over a private event; assigning replaces any existing handler instead of adding
    /// one.
    /// </summary>
    public System.Action OnClickEvent
    {
      get { return ClickEvent; }
      set { ClickEvent = value; }
    }

    public void DispatchClickEvent()
    {
      if (ClickEvent != null) ClickEvent();
    }

    private void OnEnable()
    {
      if (Button != null)
      {
        Button.onClick.AddListener(DispatchClickEvent);
      }
    }

    private void OnDisable()
    {
      if (Button != null)
      {
        Button.onClick.RemoveListener(DispatchClickEvent);
      }
    }

    /// <summary>
    /// Sets each toggle from the flag at the same index. Toggles beyond the list keep their state,
    /// extra flags are ignored, and the background is left unchanged.
    /// </summary>
    public void SetStars(List<bool> stars)
    {
      if (ToggleDisplays != null && stars != null)
      {
        int stct = stars.Count;
        for (int i = 0; i < ToggleDisplays.Length; ++i)
        {
          ToggleImage ti = ToggleDisplays[i];
          if (i < stct)
          {
            ti.SetState(stars[i]);
          }
        }
      }
    }

    /// <summary>
    /// The first 'stars' toggles turn on and the rest turn off, e.g. 2 of 3 lit.
    /// </summary>
    public void SetStars(int stars)
    {
      if (ToggleDisplays != null)
      {
        for (int i = 0; i < ToggleDisplays.Length; ++i)
        {
          ToggleDisplays[i].SetState((i<stars));
        }
      }

      if (StadiumBkg != null)
      {
        StadiumBkg.Stars = stars;
      }
    }

    /// <summary>
    /// Enables or disables only the Button component, not its GameObject.
    /// </summary>
    public void SetButtonEnabled(bool state)
    {
      if (Button != null)
      {
        Button.enabled = state;
      }
    }

    public void SetLockedState(bool locked)
    {
      if (StadiumBkg != null)
      {
        StadiumBkg.IsLocked = locked;
      }
    }

    public void SetLatestState(bool latest)
    {
      if (StadiumBkg != null)
      {
        StadiumBkg.IsLatest = latest;
      }
    }

    public void SetLevelNumber(int levelNumber)
    {
      if (LevelNumberText != null)
      {
        LevelNumberText.text = levelNumber.ToString();
      }
    }

  }
}

/*
 * Sets up the opponent's banner before a match. Campaign levels hide the flag and level and show a
 * boss background for one match ID. In multiplayer, a human opponent gets a country flag, level
 * and clan, and any other opponent type gets the boss background with the clan hidden. Flags are
 * loaded from sprite resources named after the country code, and the code is shown as text when no
 * sprite exists.
 */
using Assets.Scripts.Data.Multiplayer;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.HUD
{
  public class FlagDisplayOpponent : MonoBehaviour
  {
    public Image FlagImage;
    public TextMeshProUGUI FlagText;

    public GameObject LevelDisplay;
    public TextMeshProUGUI LevelText;

    public GameObject BossBackground;

    public TextMeshProUGUI ClanName;
    public BadgeShow ClanBadge;

    public void InitializeFromLevelSettings(SoccerMatchManager.CampaignLevelSettings settings)
    {
      FlagImage.gameObject.SetActive(false);
      LevelDisplay.SetActive(false);

      // Only the campaign match with ID "_cmat5" gets the boss background.
      BossBackground.SetActive(settings.MatchID == "_cmat5");
    }

    public void InitializeFromLevelSettings(SoccerMatchManager.MultiplayerLevelSettings settings)
    {
      // Reads the static MultiplayerData.CurrentOpponent rather than the settings argument, so the
      // opponent must be set before this call.
      if (MultiplayerData.CurrentOpponent.Type == Assets.Scripts.Playfab.Data.OpponentType.Player)
      {
        FlagImage.gameObject.SetActive(true);
        LevelDisplay.SetActive(true);
        BossBackground.SetActive(false);

        if (ClanBadge)
          ClanBadge.gameObject.SetActive(true);

        // The level is derived from the opponent's XP through PlayerProfile.GetLevelByXP.
        SetLevel(PlayerProfile.GetLevelByXP(MultiplayerData.CurrentOpponent.XP));
        SetFlag(MultiplayerData.CurrentOpponent.Country);

        SetClan(MultiplayerData.CurrentOpponent.ClanName, MultiplayerData.CurrentOpponent.ClanBadgeHash);
      }
      else
      {
        FlagImage.gameObject.SetActive(false);
        LevelDisplay.SetActive(false);
        BossBackground.SetActive(true);

        if (ClanBadge)
          ClanBadge.gameObject.SetActive(false);

        if (ClanName)
          ClanName.gameObject.SetActive(false);
      }
    }

    private void SetFlag(string country)
    {
      // A null country hides the flag; when no sprite loads, the image keeps its old sprite and
      // the country code goes into FlagText.
      FlagImage.gameObject.SetActive(country != null);

      if (country != null)
      {
        var flag = Resources.Load<Sprite>("Flags/Flag_" + country);

        if (flag != null)
        {
          FlagImage.sprite = flag;
          return;
        }

        FlagText.text = country;
      }
    }

    private void SetLevel(int level)
    {
      if (LevelText)
      {
        LevelText.text = level.ToString();
      }
    }

    private void SetClan(string clanName, int flag)
    {
      // An empty clan name sends -1 to the badge and hides the name label.
      if (clanName == string.Empty)
        flag = -1;

      if (ClanBadge)
        ClanBadge.SetupFlagFromHash(flag);

      if (ClanName)
      {
        if (clanName != string.Empty)
        {
          ClanName.gameObject.SetActive(true);
          ClanName.text = clanName;
        }
        else
          ClanName.gameObject.SetActive(false);
      }
    }

    internal void HideClans()
    {
      if (ClanBadge)
        ClanBadge.gameObject.SetActive(false);

      if (ClanName)
        ClanName.gameObject.SetActive(false);
    }
  }
}

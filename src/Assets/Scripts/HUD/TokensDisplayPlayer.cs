/*
 * Shows the player's monthly tournament stat value. With bAutoUpdate set, it listens for
 * own-position refreshes while enabled. With no entry yet, it shows "---" and requests one from
 * the server, and a later refresh fills the value in only when listening.
 */
using Assets.Scripts.Playfab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD
{
  public class TokensDisplayPlayer : MonoBehaviour
  {
    public TextMeshProUGUI TokensText;
    public bool bAutoUpdate = true;

    private void OnEnable()
    {
      if (bAutoUpdate)
      {
        Leaderboards.Instance.TournamentMonthly.SignalOnOwnPositionRefreshed.AddListener(UpdateValue);
      }

      UpdateValue();
    }

    private void OnDisable()
    {
      if (bAutoUpdate)
      {
        Leaderboards.Instance.TournamentMonthly.SignalOnOwnPositionRefreshed.RemoveListener(UpdateValue);
      }
    }

    private void UpdateValue()
    {
      PlayerLeaderboardEntry entry = Leaderboards.Instance.TournamentMonthly.OwnEntry;

      if (entry == null)
      {
        TokensText.text = "---";
        Leaderboards.Instance.TournamentMonthly.UpdateFromServer();
        return;
      }

      TokensText.text = entry.StatValue.ToString();
    }
  }
}

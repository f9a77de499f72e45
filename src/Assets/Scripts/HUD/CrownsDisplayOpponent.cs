/*
 * Fills the crowns label with the current opponent's MPPoints each time it is enabled, leaving the
 * old text when no opponent is set.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD
{
  public class CrownsDisplayOpponent : MonoBehaviour
  {
    public TextMeshProUGUI CrownsText;

    private void OnEnable()
    {
      if (MultiplayerData.CurrentOpponent == null) return;

      CrownsText.text = MultiplayerData.CurrentOpponent.MPPoints.ToString();
    }
  }
}

/*
 * Shows the current opponent's name when enabled, falling back to the literal "Opponent" when
 * there is no opponent or no name; a missing NameText is skipped.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD
{
  public class NameDisplayOpponent : MonoBehaviour
  {
    public TextMeshProUGUI NameText;

    private void OnEnable()
    {
      UpdateName();
    }

    private void UpdateName()
    {
      if (MultiplayerData.CurrentOpponent == null || MultiplayerData.CurrentOpponent.Name == null)
      {
        SetName("Opponent");
        return;
      }

      SetName(MultiplayerData.CurrentOpponent.Name);
    }

    private void SetName(string name)
    {
      if (NameText != null)
      {
        NameText.text = name;
      }
    }
  }
}

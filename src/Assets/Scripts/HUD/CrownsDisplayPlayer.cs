/*
 * Writes the local player's crown count from PlayfabManager into the label whenever the object is
 * enabled; it is not refreshed afterwards.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD
{
  public class CrownsDisplayPlayer : MonoBehaviour
  {
    public TextMeshProUGUI CrownsText;

    private void OnEnable()
    {
      CrownsText.text = Singleton<PlayfabManager>.Instance.Crowns.ToString();
    }
  }
}

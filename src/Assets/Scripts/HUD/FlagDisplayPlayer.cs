/*
 * On enable, loads the Flags/Flag_<country> sprite for the player's country from PlayfabManager;
 * with no sprite, the country code goes into FlagText and the image keeps its sprite.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.HUD
{
  public class FlagDisplayPlayer : MonoBehaviour
  {
    public TextMeshProUGUI FlagText;
    public Image FlagImage;
    
    private void OnEnable()
    {
      var flag = Resources.Load<Sprite>("Flags/Flag_" + Singleton<PlayfabManager>.Instance.PlayerCountry);

      if (flag != null)
      {
        FlagImage.sprite = flag;
        return;
      }

      FlagText.text = Singleton<PlayfabManager>.Instance.PlayerCountry;
    }
  }
}

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.HUD
{
    public class CrownsDisplayOpponent : MonoBehaviour
    {
        public Text CrownsText;

        /// <summary>
        /// Runs on every enable; with no opponent it logs and keeps the previous text.
        /// </summary>
        private void OnEnable()
        {
            if (MultiplayerData.CurrentOpponent == null)
            {
                Debug.LogError("Multiplayer.CurrentOpponent == null!");
                return;
            }

            CrownsText.text = MultiplayerData.CurrentOpponent.Crowns.ToString();
        }
    }
}

using Assets.Scripts.Core;
using Assets.Scripts.Playfab;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.HUD
{
    public class NameDisplayOpponent : MonoBehaviour
    {
        public Text NameText;

        /// <summary>
        /// Set once in Start, so later name changes never reach the label.
        /// </summary>
        private void Start()
        {
            NameText.text = Singleton<PlayfabManager>.Instance.OpponentName;
        }
    }
}

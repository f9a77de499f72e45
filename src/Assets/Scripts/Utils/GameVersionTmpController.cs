/*
 * Shows the game's version string in the TextMeshPro UI label on the same object.
 */
using static Assets.Scripts.Core.Game;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class GameVersionTmpController : MonoBehaviour
    {
        private TextMeshProUGUI _versionTextField;

        /// <summary>
        /// Caches the label in Awake; RequireComponent keeps it present, so Start can use it.
        /// </summary>
        private void Awake()
        {
            _versionTextField = GetComponent<TextMeshProUGUI>();
        }

        private void Start()
        {
            _versionTextField.text = Version.GetString();
        }
    }
}

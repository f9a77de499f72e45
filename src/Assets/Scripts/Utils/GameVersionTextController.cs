/*
 * Shows the game's version string in the Text component on the same object.
 */
using static Assets.Scripts.Core.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    [RequireComponent(typeof(Text))]
    public class GameVersionTextController : MonoBehaviour
    {
        private Text _versionTextField;

        /// <summary>
        /// Caches the Text in Awake; RequireComponent keeps it present, so Start can use it.
        /// </summary>
        private void Awake()
        {
            _versionTextField = GetComponent<Text>();
        }

        private void Start()
        {
            _versionTextField.text = Version.GetString();
        }
    }
}

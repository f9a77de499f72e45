using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    /// <summary>
    /// The after-level crowns won or lost by each side.
    /// </summary>
    public class MatchResultsDisplay : MonoBehaviour
    {
        public TextMeshProUGUI CrownsDiffLeft;
        public TextMeshProUGUI CrownsDiffRight;
    }
}

/*
 * Holds two score labels and two player head images for other code to fill; it has no behaviour of
 * its own.
 */
namespace Assets.Scripts.UI {
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class ScoreDisplay : MonoBehaviour {
   
        public TextMeshProUGUI Score1Field;
        public TextMeshProUGUI Score2Field;

        public Image Player1HeadImage;
        public Image Player2HeadImage;
    }
}

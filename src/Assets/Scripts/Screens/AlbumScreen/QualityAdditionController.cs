/*
 * Shows a signed stat difference as coloured text. A positive value is shown as "+n" in ColorPlus,
 * a negative one as "-n" in ColorMinus, and zero hides the whole object; for example, 7 becomes
 * "+7" and -3 becomes "-3", with the minus sign coming from ToString.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.Scripts.Graphic.LeveledCards;

namespace Assets.Scripts.Screens.AlbumScreen
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class QualityAdditionController : MonoBehaviour
    {
        public Color ColorPlus;
        public Color ColorMinus;

        [Space(5f)]
        private TextMeshProUGUI _qualityAdditionText;

        private void Awake()
        {
            _qualityAdditionText = GetComponent<TextMeshProUGUI>();
        }

        public void SetAddition(int addition)
        {
            if (addition == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // Fetched here as well, in case a call arrives before Awake has run.
            if (_qualityAdditionText == null)
            {
                _qualityAdditionText = GetComponent<TextMeshProUGUI>();
            }

            if (addition > 0)
            {
                _qualityAdditionText.color = ColorPlus;
                _qualityAdditionText.text = "+" + addition;
            }
            else
            {
                _qualityAdditionText.color = ColorMinus;
                _qualityAdditionText.text = addition.ToString();
            }
        }
    }
}

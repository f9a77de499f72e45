// Stand-in for I2 Localization's Localize component (I2.Loc): holds a term and writes its translation,
// with the parameters of any LocalizationParamsManager on the same object, into the object's text
// component (Text, or TextMeshPro / TextMeshProUGUI). It localizes when enabled, when its term is set while active,
// and when the language changes.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField]
        private string mTerm = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary ?? string.Empty;
            OnLocalize(true);
        }

        /// <summary>Writes the translation to the text component; does nothing while inactive or with no term.</summary>
        public void OnLocalize(bool Force = false)
        {
            if (!enabled || !gameObject.activeInHierarchy || string.IsNullOrEmpty(mTerm))
            {
                return;
            }
            string text = LocalizationManager.GetTranslation(mTerm);
            foreach (LocalizationParamsManager parameters in GetComponents<LocalizationParamsManager>())
            {
                text = parameters.Apply(text);
            }

            TMP_Text tmp = GetComponent<TMP_Text>();
            if (tmp != null)
            {
                tmp.text = text;
                return;
            }
            Text uiText = GetComponent<Text>();
            if (uiText != null)
            {
                uiText.text = text;
            }
        }

        private void OnEnable()
        {
            LocalizationManager.Register(this);
            OnLocalize();
        }

        private void OnDisable()
        {
            LocalizationManager.Unregister(this);
        }

        private void OnDestroy()
        {
            LocalizationManager.Unregister(this);
        }
    }
}

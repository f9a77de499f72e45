using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
    [RequireComponent(typeof(Button))]
    public class InterstitialTester : MonoBehaviour
    {
        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            MobileManager.Instance.ShowInterstitialIfReady();
        }
    }
}

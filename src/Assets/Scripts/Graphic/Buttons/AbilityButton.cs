/*
 * Drives an ability button from an AbilityCharger. It shows the ability sprite, fills the icon
 * with charge progress and moves a spark marker along the fill edge. When charged it shows the
 * selector and coloured background, and a click spends that displayed charge. Charger signals and
 * the click listener are attached only while enabled, and only when a charger is assigned.
 */
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class AbilityButton : MonoBehaviour
    {
        public AbilityCharger AbilityCharger;
        public Image GreyIconImage;
        public Image ColoredBgImage;
        public Image IconImage;
        public Image SparkSlider;
        public Image BlinkingImage;
        public GameObject Selector;
        public GameObject ColoredBgObject;
        public Button OnClick;

        public float Cooldown = 5;
        public float EdgeMargin = 50;
        
        public bool Charged { get; private set; }

        void Start()
        {
            Charged = false;
        }

        /// <summary>
        /// The current ability sprite is applied right away, so the button looks correct before any
        /// change signal arrives.
        /// </summary>
        void OnEnable() {
            if (AbilityCharger != null) {
                AbilityCharger.OnChargeUpdateSignal.AddListener(OnChargeChange);
                AbilityCharger.OnAbilityChangeSignal.AddListener(OnAbilityChange);
                OnClick.onClick.AddListener(OnButtonClick);

                if (AbilityCharger.Ability != null) {
                    OnAbilityChange(AbilityCharger);
                }
            }
        }

        void OnDisable() {
            if (AbilityCharger != null) {
                AbilityCharger.OnChargeUpdateSignal.RemoveListener(OnChargeChange);
                AbilityCharger.OnAbilityChangeSignal.RemoveListener(OnAbilityChange);
                OnClick.onClick.RemoveListener(OnButtonClick);
            }
        }
        
        /// <summary>
        /// Requires PointerDownListener and Button on the same GameObject. Only the alpha of the
        /// icon and spark changes (0.5 here, 1 in EnableButton); their RGB is kept.
        /// </summary>
        public void DisableButton() {
            GetComponent<PointerDownListener>().enabled = false;
            GetComponent<Button>().interactable = false;
            IconImage.color = new Color(IconImage.color.r, IconImage.color.g, IconImage.color.b, .5f);
            SparkSlider.color = new Color(SparkSlider.color.r, SparkSlider.color.g, SparkSlider.color.b, .5f);
        }
        
        public void EnableButton() {
            GetComponent<PointerDownListener>().enabled = true;
            GetComponent<Button>().interactable = true;
            IconImage.color = new Color(IconImage.color.r, IconImage.color.g, IconImage.color.b, 1f);
            SparkSlider.color = new Color(SparkSlider.color.r, SparkSlider.color.g, SparkSlider.color.b, 1f);
        }
        
        /// <summary>
        /// Only resets the visuals and the Charged flag, and only when Charged is set; a click
        /// while charging does nothing here.
        /// </summary>
        public void OnButtonClick() {
            if (Charged) {
                ColoredBgObject.SetActive(false);
                IconImage.fillAmount = 0;
                Charged = false;
                Selector.SetActive(false);
            }
        }

        private void OnAbilityChange(AbilityCharger charger) {
            if (GreyIconImage) {
                GreyIconImage.sprite = charger.Ability.ButtonSprite;
            }
            if (IconImage) {
                IconImage.sprite = charger.Ability.ButtonSprite;
            }
        }

        private void OnChargeChange(AbilityCharger charger) {
            // Spark visibility is decided from the fill left by the previous update, before this
            // call changes it.
            if (IconImage.fillAmount == 0) {
                SparkSlider.gameObject.SetActive(false);
            }
            else {
                SparkSlider.gameObject.SetActive(true);
            }
            // A ready charger fills the icon completely and hides the spark, whatever the progress
            // value is.
            if (charger.Ready) {
                Selector.gameObject.SetActive(true);
                SparkSlider.gameObject.SetActive(false);

                ColoredBgObject.SetActive(true);
                IconImage.fillAmount = 1;
                Charged = true;
            }
            else {
                RectTransform SliderRect = SparkSlider.GetComponent<RectTransform>();
                RectTransform IconRect = IconImage.GetComponent<RectTransform>();

                var charge = charger.Progress;

                // Mathf.Lerp clamps progress to 0..1. The spark's y is fill times icon height
                // minus (EdgeMargin + margin), where margin runs from -10 to 10. For example,
                // progress 0.5 with height 200 and EdgeMargin 50 gives 100 - 50 = 50.
                IconImage.fillAmount = Mathf.Lerp(0, 1, charge);

                float margin = Mathf.Lerp(-10, 10, charge);
                
                SliderRect.localPosition = new Vector2(SliderRect.localPosition.x, (IconImage.fillAmount * IconRect.rect.height) - (EdgeMargin + margin));
            }
        }
        
        private IEnumerator WaitAndHideSelector()
        {
            yield return new WaitForSeconds(1);
            Selector.SetActive(false);
        }
    }
}

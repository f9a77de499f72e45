/*
 * Shows one chest offer, looked up by ChestID and ChestSecondaryID, and opens the chest window
 * when its button is pressed. UpdateGraphic copies the chest's title term and colour, background
 * colour and closed icon into the optional UI fields, each gated by its Update flag, and then
 * writes the price. It redraws on Start and on every currency change signal; it subscribes in
 * Start and unsubscribes in OnDestroy. The button listener follows OnEnable and OnDisable.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using I2.Loc;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.RewardsScreen
{
    public class BriefcasesController : MonoBehaviour
    {
        public ChestID ChestID;
        public ChestSecondaryID ChestSecondaryID;
        public CurrencyAmount PurchasePrice;

        [Space(10)]
        public bool UpdateChestImage = true;
        public TextMeshProUGUI TitleText;
        public bool UpdateTitle = true;
        public Localize TitleLocalize;
        public bool UpdateTitleColor = true;
        public Image ChestImage;
        public Image BackgroundImage;
        public bool UpdateBackgroundColor = true;
        public Button OpenBtn;
        public Core.Dough.View.CurrencyDisplay PriceDisplay;

        /// <summary>
        /// Because the listener follows enable state, a disabled object ignores clicks and
        /// re-enabling does not add a second listener.
        /// </summary>
        private void OnEnable()
        {
            if (OpenBtn != null)
            {
                OpenBtn.onClick.AddListener(OnBtnClicked);
            }
        }

        private void OnDisable()
        {
            if (OpenBtn != null)
            {
                OpenBtn.onClick.RemoveListener(OnBtnClicked);
            }
        }

        void Start ()
        {
            // Without Currency.Instance, the view draws once and never refreshes.
            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
            }
            UpdateGraphic();
        }
	
        void OnDestroy()
        {
            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        public void UpdateGraphic()
        {
            var chest = SoccerCurrency.SoccerInstance.GetChest(ChestID, ChestSecondaryID);

            // When no chest matches, the title, colours and icon keep their current values.
            if (chest != null)
            {
                if (UpdateTitleColor && TitleText != null)
                {
                    chest.NameTerm.UpdateColor(TitleText);
                }
                if (UpdateTitle && TitleLocalize != null)
                {
                    TitleLocalize.Term = chest.NameTerm.Term;
                }
                if (UpdateBackgroundColor && BackgroundImage != null)
                {
                    BackgroundImage.color = chest.BackgroundColor;
                }
                if (UpdateChestImage && ChestImage != null)
                {
                    ChestImage.sprite = chest.ChestClosedIcon;
                }
            }
            
            if (PriceDisplay != null)
            {
                if (chest != null)
                {
                    PriceDisplay.SetCurrency(PurchasePrice);
                }
                else
                {
                    // A missing chest shows the text N/A in the free text colour instead of a
                    // price.
                    PriceDisplay.SetCurrencyText(CurrencyID.Undefined, "N/A", Currency.Instance.FreeTextColor);
                }
            }
        }

        /// <summary>
        /// The arguments are not used; any currency change redraws the whole offer.
        /// </summary>
        private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            UpdateGraphic();
        }

        private void OnBtnClicked()
        {
            // The chest is looked up again at click time, not taken from the last UpdateGraphic.
            var chest = SoccerCurrency.SoccerInstance.GetChest(ChestID, ChestSecondaryID);

            WindowManager.Instance.OpenWindowOnRoot(WindowID.ChestSpeedup, new ShopChestSetup()
            {
                Chest = chest,
                PurchasePrice = PurchasePrice
            });

            FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(ChestID));
        }
    }
}

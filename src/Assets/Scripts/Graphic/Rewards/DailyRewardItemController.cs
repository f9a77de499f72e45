/*
 * Renders one day of the daily reward calendar and turns a button press into a claim on the daily
 * rewards manager. SetupReward takes the day's state, amount and number. Chests hide the amount,
 * and coins are scaled by the global multiplier before display. The state then chooses which of
 * the claimable and claimed overlays is visible. The click listener is added in OnEnable and
 * removed in OnDisable, so it never stacks across re-enables.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Graphic.Rewards
{
    public class DailyRewardItemController : MonoBehaviour
    {
        /// <summary>
        /// Selects which overlay SetupReward shows: neither, the claimable graphic, or the claimed
        /// graphic.
        /// </summary>
        public enum State
        {
            Disabled,
            Claimable,
            Claimed
        }

        public CurrencyDisplay CurrencyDisplay;
        public Button Button;
        public CurrencyIconDisplay CurrencyIconDisplay;
        public TextMeshProUGUI DayNumberText;
        public GameObject ClaimedGraphic;
        public GameObject ClaimableGraphic;

        /// <summary>
        /// Set by SetupReward from the manager's check on the currency ID; when true, the amount
        /// display is hidden.
        /// </summary>
        public bool IsChest { get; private set; }

        private void OnEnable()
        {
            if(Button != null)
                Button.onClick.AddListener(OnClicked);
        }

        private void OnDisable()
        {
            if(Button != null)
                Button.onClick.RemoveListener(OnClicked);
        }

        public void SetupReward(State state, CurrencyAmount currencyAmount, int day)
        {
            // Amount visibility is set here first, and the Claimed case hides it again whatever
            // IsChest is.
            IsChest = DailyRewardsMgr.IsChest(currencyAmount.ID);
            CurrencyDisplay.gameObject.SetActive(!IsChest);

            // Only coins are scaled, and only when the multiplier is above 1, so 100 coins with a
            // multiplier of 3 display as 300. A new CurrencyAmount is built rather than changing
            // the one passed in.
            if (currencyAmount.ID == CurrencyID.Coins && GlobalData.ApplicationData.CoinsMultiplier > 1)
            {
                currencyAmount = new CurrencyAmount(currencyAmount.ID, currencyAmount.Value * GlobalData.ApplicationData.CoinsMultiplier);
            }

            switch (state)
            {
                case State.Disabled:
                {
                    if(Button)
                        Button.interactable = false;
                    CurrencyDisplay.SetCurrency(currencyAmount);
                    CurrencyIconDisplay.SetCurrency(currencyAmount.ID);
                    if (DayNumberText != null)
                        DayNumberText.text = day.ToString();
                    if (ClaimableGraphic != null)
                        ClaimableGraphic.gameObject.SetActive(false);
                    if (ClaimedGraphic != null)
                        ClaimedGraphic.SetActive(false);
                    break;
                }
                    
                case State.Claimable:
                {
                    if(Button)
                        Button.interactable = true;
                    CurrencyDisplay.SetCurrency(currencyAmount);
                    CurrencyIconDisplay.SetCurrency(currencyAmount.ID);
                    if (DayNumberText != null)
                        DayNumberText.text = day.ToString();
                    if (ClaimableGraphic != null)
                        ClaimableGraphic.gameObject.SetActive(true);
                    if (ClaimedGraphic != null)
                        ClaimedGraphic.SetActive(false);
                    break;
                }
                    
                // A claimed day keeps its icon and day number but drops the amount text.
                case State.Claimed:
                {
                    if(Button)
                        Button.interactable = false;
                    CurrencyDisplay.gameObject.SetActive(false);
                    CurrencyIconDisplay.SetCurrency(currencyAmount.ID);
                    if (DayNumberText != null)
                        DayNumberText.text = day.ToString();
                    if (ClaimableGraphic != null)
                        ClaimableGraphic.gameObject.SetActive(false);
                    if (ClaimedGraphic != null)
                        ClaimedGraphic.SetActive(true);
                    break;
                }
                    
                // Any value outside the three states is rejected instead of leaving the item half
                // set up.
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        void OnClicked()
        {
            DailyRewardsMgr.ClaimReward(false);
        }

    }
}

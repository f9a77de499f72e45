/*
 * Renders one reward tile of an offer. InitializeItem records the reward type and fills the tile
 * only for currency rewards; other types leave the visuals as they are.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.Dough.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class OfferItem : MonoBehaviour
    {
        public Color RegularColor = Color.white;
        public Color DiamondsColor = Color.cyan;
        public Color CoinsColor = Color.yellow;
        
        [Space(5)]
        public CurrencyAmount Currency;

        public Image MainImage;		
        public Image Background;
        public TextMeshProUGUI TextLabel;
        public GameObject StarsObject;
        public CurrencyIconDisplay CurrencyIcon;
        public RewardType.ID ItemRewardType;
        /// <summary>
        /// Only RewardType.ID.Currency has a case, so every other reward type only updates
        /// ItemRewardType.
        /// </summary>
        public void InitializeItem(Reward reward)
        {
            ItemRewardType = reward.RewardType;

            switch (ItemRewardType)
            {
                case (RewardType.ID.Currency):
                    InitializeCurrencyReward(reward);
                    break;
            }
        }
        
        private void InitializeCurrencyReward(Reward reward)
        {
            // The amount is kept in Currency so it stays visible in the Inspector after setup.
            Currency = reward.CurrencyAmount;

            MainImage.sprite = reward.RewardSprite;
            // Example: a value of 50 shows "+50".
            TextLabel.text = "+" + Currency.Value;
            // Diamonds get DiamondsColor; any other currency, not just coins, gets CoinsColor.
            TextLabel.color = Currency.ID == CurrencyID.Diamonds ? DiamondsColor : CoinsColor;
            Background.color = reward.BackgroundColor;
            // Stars are always hidden on currency tiles.
            StarsObject.SetActive(false);
            // The currency icon is optional; when present, it is switched on and set to this
            // reward's currency.
            if (CurrencyIcon != null)
            {
                CurrencyIcon.gameObject.SetActive(true);
                CurrencyIcon.SetCurrency(Currency.ID);
            }
        }
    }
}

/*
 * Writes the coin and diamond amounts of a reward pack into two optional labels. Rewards in any
 * other currency are ignored.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Offers
{
    public class ShopSpecialOfferDisplay : MonoBehaviour
    {
        public TextMeshProUGUI CoinText;

        public TextMeshProUGUI DiamondsText;

        private RewardPack _activeOffer;

        public void SetReward(RewardPack actualOffer)
        {
            // A null pack leaves the labels and the stored offer unchanged.
            if (actualOffer == null) return;
            _activeOffer = actualOffer;

            // If the pack holds several rewards of the same currency, the last one wins. A label
            // with no matching reward keeps its previous text.
            for (int i = 0; i < actualOffer.Rewards.Length; i++)
            {
                var reward = actualOffer.Rewards[i];

                if (reward.CurrencyAmount.ID == CurrencyID.Coins)
                {
                    if (CoinText != null)
                    {
                        // Example: 500 coins show "+500".
                        CoinText.text = $"+{reward.CurrencyAmount.Value}";
                    }
                }
                else if (reward.CurrencyAmount.ID == CurrencyID.Diamonds)
                {
                    if (DiamondsText != null)
                    {
                        DiamondsText.text = $"+{reward.CurrencyAmount.Value}";
                    }
                }
            }
        }
    }
}

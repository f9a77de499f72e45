/*
 * Fills a chest special-offer panel from a server offer: the chest, the discount, and the prices
 * before and after in diamonds. DiscountGOs are extra objects toggled by whether a discount
 * exists. Unassigned fields are skipped.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Offers
{
    public class ChestOfferDisplay : MonoBehaviour
    {
        public ChestDisplay ChestDisplay;

        public TextMeshProUGUI DiscountText;
        public CurrencyDisplay PriceBefore;
        public CurrencyDisplay PriceAfter;
        /// <summary>
        /// Shown only when the offer's discount is above zero.
        /// </summary>
        public GameObject[] DiscountGOs; 

        public void SetOffer(ServerSpecialOffer offer)
        {
            if (ChestDisplay)
            {
                ChestDisplay.SetChest(offer.ChestContent);
            }
            if (DiscountText)
            {
                DiscountText.text = "-" + offer.Discount + "%";
            }
            if (PriceBefore)
            {
                PriceBefore.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.From));
            }
            if (PriceAfter)
            {
                PriceAfter.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));
            }
            if (DiscountGOs != null)
            {
                foreach (var dObj in DiscountGOs)
                {
                    // Example: with Discount 0 every discount object is hidden, although
                    // DiscountText still reads "-0%" if it is assigned.
                    dObj.SetActive(offer.Discount > 0);
                }    
            }
        }
    }
}

/*
 * Fills a card special-offer panel from a server offer: the card, the discount text, and the
 * prices before and after the discount. Both prices are shown in diamonds. Every field is
 * optional, and unassigned ones are skipped.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Playfab;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Offers
{
    public class CardOfferDisplay : MonoBehaviour
    {
        public PlayerDisplay PlayerDisplay;

        public TextMeshProUGUI DiscountText;
        public CurrencyDisplay PriceBefore;
        public CurrencyDisplay PriceAfter;

        public void SetOffer(ServerSpecialOffer offer)
        {
            if (PlayerDisplay)
            {
                PlayerDisplay.SetPlayer(offer.CardContent);
            }
            if (DiscountText)
            {
                // Example: Discount 30 shows "-30%".
                DiscountText.text = "-" + offer.Discount + "%";
            }
            if (PriceBefore)
            {
                // Price.From fills the before-discount display and Price.To the after-discount
                // one, whatever currency the offer uses.
                PriceBefore.SetCurrency(new Assets.Scripts.Core.Dough.CurrencyAmount(CurrencyID.Diamonds, offer.Price.From));
            }
            if (PriceAfter)
            {
                PriceAfter.SetCurrency(new Assets.Scripts.Core.Dough.CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));
            }
        }
    }
}

/*
 * Fills a coin-income offer panel: the coin multiplier, the effect duration in days, the price in
 * diamonds, and a localized title. Each target is optional and skipped when unassigned.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class CoinsIncomeOfferDisplay : MonoBehaviour
    {
        public Localize WindowTitle;
        public I2TermSelector TitleSelector;
        public Text MultiplierVal;
        public Text DayDuration;
        public CurrencyDisplay Price;

        public void SetOffer(ServerSpecialOffer offer)
        {
            if (MultiplierVal)
            {
                // Example: a multiplier of 2 shows "x2".
                MultiplierVal.text ="x"+ offer.CoinMultiplier;
            }
            if (DayDuration)
            {
                // EffectDuration is divided by 24 for display as days, so 72 shows "3".
                DayDuration.text = (offer.EffectDuration / 24).ToString();
            }
            if (Price)
            {
                Price.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));
            }
            if (WindowTitle)
            {
                // The title term comes from TitleSelector, so TitleSelector must be assigned
                // whenever WindowTitle is.
                WindowTitle.SetTerm(TitleSelector.Term);
            }
        }
    }
}

/*
 * Fills an offer panel that extends chest timers: the added duration, the price in diamonds and a
 * localized title. Each target is optional and skipped when unassigned.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Offers
{
    public class NoChestTimersOfferDisplay : MonoBehaviour
    {
        public Localize WindowTitle;
        public I2TermSelector TitleSelector;
        public TextMeshProUGUI Duration;
        public CurrencyDisplay Price;

        public void SetOffer(ServerSpecialOffer offer)
        {
            if (Duration)
            {
                // EffectDuration is multiplied by 3600 before formatting; for example, 2 becomes
                // 7200 and is shown with a "+" prefix.
                Duration.text = "+"+ DateTimeHelper.TimeToStringReduct(offer.EffectDuration * 60 * 60);
            }
            if (Price)
            {
                Price.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));
            }
            if (WindowTitle)
            {
                // TitleSelector must be assigned whenever WindowTitle is.
                WindowTitle.SetTerm(TitleSelector.Term);
            }
        }
    }
}

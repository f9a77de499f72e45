/*
 * The countdown of the limited-time special offer. It runs under one fixed timer ID, and the ID
 * of the offer on sale is the parameter it was started with (OfferManager reads it back).
 */
using DorlaVia.Timer;

namespace Assets.Scripts.Timers
{
    public class SpecialOfferTimer : TimerController
    {
        public static string SpecialOfferTimerID = "specialOfferID";

        protected override void OnEnable()
        {
            if (string.IsNullOrEmpty(TimerID))
            {
                TimerID = SpecialOfferTimerID;
            }

            base.OnEnable();
        }
    }
}

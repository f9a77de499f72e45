/*
 * A debug toggle whose state always reads false. Setting it does nothing, so the displayed state
 * never changes.
 */
using DorlaVia.Purchasing;
using DorlaVia.Utils;

namespace Assets.Scripts.Mobile.Purchasing.Debug
{
    public class ResendOldReceiptToggle : NotificationToggle
    {
        protected override bool GetToggleState()
        {
            return false;
        }

        protected override void SetToggleState(bool state)
        {
        }
    }
}

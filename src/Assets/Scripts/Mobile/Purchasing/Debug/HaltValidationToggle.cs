/*
 * A debug toggle whose state always reads false. Setting it does nothing, so the displayed state
 * never changes.
 */
namespace Assets.Scripts.Mobile.Purchasing.Debug
{
    using DorlaVia.Purchasing;
    using DorlaVia.Utils;

    public class HaltValidationToggle : NotificationToggle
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

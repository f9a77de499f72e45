/*
 * A debug toggle that always reports off and ignores any state set on it.
 */
namespace Assets.Scripts.Mobile.Purchasing.Debug
{
    public class HaltProcessingToggle : NotificationToggle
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

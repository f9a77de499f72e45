/*
 * Binds a toggle button to the sound-effects setting: the button reads the saved flag and turns
 * the sound off or on through SoundModel, which mutes SoundManager and saves at once.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Mobile
{
    public class SoundToggle : NotificationToggle
    {
        protected override bool GetToggleState()
        {
            return GlobalData.ApplicationData.SoundEnabled;
        }

        protected override void SetToggleState(bool state)
        {
            SoundModel.Instance.SetIsSoundEnabled(state);
        }
    }
}

/*
 * Binds a toggle button to the music setting: the button reads the saved flag and turns the music
 * off or on through SoundModel, which mutes SoundManager and saves at once.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Mobile
{
    public class MusicToggle : NotificationToggle
    {
        protected override bool GetToggleState()
        {
            return GlobalData.ApplicationData.MusicEnabled;
        }

        protected override void SetToggleState(bool state)
        {
            SoundModel.Instance.SetIsMusicEnabled(state);
        }
    }
}

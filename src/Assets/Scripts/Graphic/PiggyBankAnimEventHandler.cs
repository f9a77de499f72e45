/*
 * Exposes a public method that plays the piggy-bank shake sound, for use from an animation event.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Graphic
{
    public class PiggyBankAnimEventHandler : UnityEngine.MonoBehaviour
    {
        public void PlayShakeSound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.PiggyShaking);
        }
    }
}

/*
 * A tutorial step of breaking the full piggy bank. When the step is done, it sends the game event
 * UpdateScreenID with its progress number from the overlay window up to the piggy-bank window
 * below it, which breaks the jar on progress 1, and closes the overlay.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "DestroyPig", menuName = "DorlaVia/Tutorial/DestroyPig")]
    public class DestroyPig : TutorialTask
    {
        public static string UpdateScreenID = "DestroyPigUpdateScreenID";

        public int Progress = 1;

        protected override void OnHoleClicked()
        {
            if (Window != null)
            {
                Window.SendGameEvent(UpdateScreenID, true, Progress);
            }
            base.OnHoleClicked();
        }
    }
}

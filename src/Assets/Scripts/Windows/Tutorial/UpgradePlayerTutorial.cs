/*
 * A tutorial step of upgrading a player in the album. When the step is done, it sends
 * the game event UpgradePlayerTutID with its step number from the overlay window up to the screen
 * below it, which performs the step (the album screen clicks the card of step 1), and closes the
 * overlay.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "UpgradePlayerTutorial", menuName = "DorlaVia/Tutorial/UpgradePlayerTutorial")]
    public class UpgradePlayerTutorial : TutorialTask
    {
        public static string UpgradePlayerTutID = "UpgradePlayerTutID";

        public int Step = 1;

        protected override void OnHoleClicked()
        {
            if (Window != null)
            {
                Window.SendGameEvent(UpgradePlayerTutID, true, Step);
            }
            base.OnHoleClicked();
        }
    }
}

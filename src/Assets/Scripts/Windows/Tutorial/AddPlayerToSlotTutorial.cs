/*
 * A tutorial step of adding a player to a team slot in the album. When the step is done, it sends
 * the game event AddPlayerSlotTutID with its step number from the overlay window up to the screen
 * below it, which performs the step (the album screen clicks the card of step 1), and closes the
 * overlay.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "AddPlayerToSlotTutorial", menuName = "DorlaVia/Tutorial/AddPlayerToSlotTutorial")]
    public class AddPlayerToSlotTutorial : TutorialTask
    {
        public static string AddPlayerSlotTutID = "AddPlayerSlotTutID";

        public int Step = 1;

        protected override void OnHoleClicked()
        {
            if (Window != null)
            {
                Window.SendGameEvent(AddPlayerSlotTutID, true, Step);
            }
            base.OnHoleClicked();
        }
    }
}

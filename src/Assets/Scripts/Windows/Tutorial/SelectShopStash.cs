/*
 * A tutorial step of choosing a stash in the shop. When the step is done, it sends the game event
 * SelectEventID with the stash index from the overlay window up to the shop window below it
 * (index 1 is the coins section), and closes the overlay.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "SelectShopStash", menuName = "DorlaVia/Tutorial/SelectShopStash")]
    public class SelectShopStash : TutorialTask
    {
        public static string SelectEventID = "SelectShopStashID";

        public int StashIndex = 1;

        protected override void OnHoleClicked()
        {
            if (Window != null)
            {
                Window.SendGameEvent(SelectEventID, true, StashIndex);
            }
            base.OnHoleClicked();
        }
    }
}

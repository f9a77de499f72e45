/*
 * Shows a chest sprite, keeping the current one when the sprite is null, and hides its own
 * GameObject AnimLen seconds after Animate is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    public class ChestSlotAnimation : MonoBehaviour
    {
        public Image ChestIcon;
        public float AnimLen = 2.3f;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Animate(Sprite chestIcon)
        {
            if (ChestIcon != null && chestIcon != null)
            {
                ChestIcon.sprite = chestIcon;
            }
            // Invoke finds Deactivate by name, so renaming that method breaks the timer.
            Invoke("Deactivate", AnimLen);
        }

        void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}

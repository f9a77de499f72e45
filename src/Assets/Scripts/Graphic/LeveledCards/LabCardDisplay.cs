/*
 * Extends the card display with three looks for a lab slot. Activated turns the active background
 * on and the button off. Regular turns both backgrounds off and the button on. Deactivated turns
 * the inactive background on and the button off. Activated records only the first two calls;
 * DeactivateDisplay leaves it as it is.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class LabCardDisplay : CardDisplay
    {
        public GameObject ActiveBg;
        public GameObject NonActiveBg;

        public bool Activated;

        public void SetToActive()
        {
            Activated = true;
            if( ActiveBg != null )
            {
                ActiveBg.SetActive(true);
            }
            if (Button != null)
            {
                Button.interactable = false;
            }
        }
        public void SetToRegularBg()
        {
            Activated = false;
            if (NonActiveBg != null)
            {
                NonActiveBg.SetActive( false );
            }
            if (ActiveBg != null)
            {
                ActiveBg.SetActive( false );
            }
            if (Button != null)
            {
                Button.interactable = true;
            }
        }
        public void DeactivateDisplay()
        {
            if (NonActiveBg != null)
            {
                NonActiveBg.SetActive(true);
            }
            if (Button != null)
            {
                Button.interactable = false;
            }
        }
        /// <summary>
        /// Show and hide only toggle the object of the inherited avatar controller and leave the
        /// card data untouched.
        /// </summary>
        public void ShowPlayerAvatar()
        {
            if( AvatarController != null )
            {
                AvatarController.gameObject.SetActive(true);
            }
        }
        public void HidePlayerAvatar()
        {
            if (AvatarController != null)
            {
                AvatarController.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Returns the inherited CurrentCardID unchanged.
        /// </summary>
        public CharacterCardID GetCurrentCardId()
        {
            return CurrentCardID;
        }
    }

}

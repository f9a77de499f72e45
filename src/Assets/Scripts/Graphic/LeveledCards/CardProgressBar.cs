/*
 * Draws a card-collecting progress bar with its count text. SetupProgressBar picks one of two
 * looks. Below the requirement it shows a blue fill sized to owned/needed with a small card image.
 * At or above the requirement it shows a green fill with an optional arrow. SetProgressBarToMax
 * instead swaps the count for a max label. Every widget reference is null-checked, so a prefab may
 * leave any of them unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardProgressBar : MonoBehaviour
    {
        public Image BlueFill;
        public Image CardsImg;//the little card near the bar.
        public Image GreenFill;
        public Image GreenArrow;
        public TextMeshProUGUI CardsCount;
        public TextMeshProUGUI MaxText;

        

        #region Monobehaviour methods

        void Start()
        {
            
        }

        void Update()
        {

        }
        #endregion

        #region Public methods and actions
        /// <summary>
        /// The green fill is turned on and the arrow and card image are hidden, but those two are
        /// only touched when GreenFill is assigned.
        /// </summary>
        public void SetProgressBarToMax()
        {
            if( BlueFill != null )
            {
                BlueFill.gameObject.SetActive( false );
            }
            if( GreenFill != null )
            {
                GreenFill.gameObject.SetActive(true);

                if( GreenArrow != null )
                {
                    GreenArrow.gameObject.SetActive( false );
                }

                if( CardsImg != null )
                {
                    CardsImg.gameObject.SetActive( false );
                }
            }
            if( CardsCount != null )
            {
                CardsCount.gameObject.SetActive( false );
            }
            if( MaxText != null )
            {
                MaxText.gameObject.SetActive( true );
            }
        }
        public void SetupProgressBar( int cardsOwned, int cardsToNextLevel, bool allowGreenArrow = true )
        {
            if( MaxText != null )
            {
                MaxText.gameObject.SetActive( false );
            }
            if( CardsCount != null )
            {
                CardsCount.gameObject.SetActive( true );
            }
           
            // Equal counts take the green branch, e.g. 10 of 10. A cardsToNextLevel of 0 with a
            // non-negative count also lands here, so the division below is never reached for it.
            if (cardsOwned >= cardsToNextLevel)
            {
                if (BlueFill != null)
                {
                    BlueFill.gameObject.SetActive( false );
                }
                if (GreenFill != null)
                {
                    GreenFill.gameObject.SetActive( true );
                }
                if (GreenArrow != null)
                {
                    GreenArrow.gameObject.SetActive(allowGreenArrow);
                }
            }
            else
            {
                if (GreenFill != null)
                {
                    GreenFill.gameObject.SetActive( false );
                }
                if (BlueFill != null)
                {
                    BlueFill.gameObject.SetActive( true );
                    // Clamped to the 0–1 range: 3 owned of 10 needed gives 0.3, and a negative
                    // count gives 0.
                    BlueFill.fillAmount = Mathf.Clamp( ((float)cardsOwned / (float)cardsToNextLevel), 0f, 1f );
                    if( CardsImg != null )
                    {
                        CardsImg.gameObject.SetActive( true );
                    }
                }
                if (GreenArrow != null)
                {
                    GreenArrow.gameObject.SetActive( false );
                }
            }
            UpdateText( cardsOwned, cardsToNextLevel );
        }  
        #endregion

        #region Other methods

        private void UpdateText(int cardsOwned, int cardsToNextLevel)
        {
            if (CardsCount != null)
            {
                // Shows the raw counts, e.g. "12/10", even when owned exceeds the requirement.
                CardsCount.text = cardsOwned + "/" + cardsToNextLevel;
            }
        }
        #endregion
    }
}

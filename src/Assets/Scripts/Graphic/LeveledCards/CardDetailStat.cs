/*
 * One stat row of a card's details: the stat's total value and, beside it, the gain just made
 * ("+6"). A gain of zero hides the gain text.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardDetailStat : MonoBehaviour
    {
        public TextMeshProUGUI TotalValueText;
        public TextMeshProUGUI AdditionText;

        public void SetTotalValue(int value)
        {
            if (TotalValueText != null)
            {
                TotalValueText.text = value.ToString();
            }
        }

        /// <summary>
        /// Shows the gain with its sign ("+6", "-2"); zero hides it.
        /// </summary>
        public void SetAddition(int addition)
        {
            if (AdditionText == null)
                return;

            AdditionText.gameObject.SetActive(addition != 0);
            if (addition != 0)
            {
                AdditionText.text = addition > 0 ? "+" + addition : addition.ToString();
            }
        }
    }
}

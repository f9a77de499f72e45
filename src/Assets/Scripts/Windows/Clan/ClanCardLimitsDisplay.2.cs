/*
 * Shows a clan's card request limits with one ValueDisplay per rarity, and toggles an "or"
 * separator and an empty-state object, all from one Initialize call.
 */
using System.Linq;
using Assets.Scripts.UI;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanCardLimitsDisplay : MonoBehaviour
    {
        [Tooltip("Index in this array corresponds to rarity (0 = common)")]
        public ValueDisplay[] LimitDisplaysByRarity;
        public GameObject OrText;
        public GameObject EmptyLimits;

        public void Initialize(int[] limitsByRarity)
        {
            // A null array hides the whole component.
            if (limitsByRarity == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // Will be empty is true if there's no valid limit
            var isEmpty = true;

            for (var i = 0; i < LimitDisplaysByRarity.Length; i++)
            {
                var display = LimitDisplaysByRarity[i];

                if (display == null)
                    continue;

                // A display with no matching array entry, or with a limit below 1, is hidden:
                // limits {3, 0} with three displays show only the first.
                if (i >= limitsByRarity.Length || limitsByRarity[i] < 1)
                {
                    display.gameObject.SetActive(false);
                    continue;
                }

                isEmpty = false;

                display.gameObject.SetActive(true);
                display.UpdateAmountText(limitsByRarity[i]);
            }
            if(OrText != null)
            {
                // The separator appears only when exactly two positive limits exist; these are
                // counted over the array, not over the displays.
                OrText.SetActive(limitsByRarity.Count(l => l > 0) == 2);
            }
            if (EmptyLimits)
                EmptyLimits.SetActive(isEmpty);
        }
    }
}

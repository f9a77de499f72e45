/*
 * Shows a clan's per-rarity card limits. A null array hides the whole panel. Each rarity display
 * is shown with its number only when the array has a value of at least 1 at that index. The "or"
 * and empty-limits objects react to how many limits are positive.
 */
using System.Linq;
using Assets.Scripts.UI;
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
            if(limitsByRarity == null)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);
            bool noLimits = true;
            for(int i = 0; i < LimitDisplaysByRarity.Length; i++)
            {
                ValueDisplay display = LimitDisplaysByRarity[i];
                if (display != null)
                {
                    if (i >= limitsByRarity.Length || limitsByRarity[i] < 1)
                    {
                        display.gameObject.SetActive(false);
                    }
                    else
                    {
                        noLimits = false;
                        display.gameObject.SetActive(true);
                        display.UpdateAmountText(limitsByRarity[i]);
                    }
                }
            }
            if (OrText != null)
                OrText.SetActive(limitsByRarity.Count(l => l > 0) == 2);
            if (EmptyLimits)
                EmptyLimits.SetActive(noLimits);
        }
    }
}

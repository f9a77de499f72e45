/*
 * Lists what a briefcase can hold, read off its conditional reward tree: the range of coins, of
 * diamonds, of cards in all, and of cards of each rarity. A range shows as "2-5", or as "3" when
 * both ends are equal; a row whose range is 0-0 is hidden. Rows left unassigned are skipped.
 */
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class BriefcaseContentsDisplay : MonoBehaviour
    {
        public GameObject CoinsObj;
        public TextMeshProUGUI CoinsText;

        public GameObject DiamondsObj;
        public TextMeshProUGUI DiamondsText;

        public GameObject TotalCardsObj;
        public TextMeshProUGUI TotalCardsText;

        [Space(5)]
        public GameObject CommonCardsObj;
        public TextMeshProUGUI CommonCardsText;

        public GameObject RareCardsObj;
        public TextMeshProUGUI RareCardsText;

        public GameObject EpicCardsObj;
        public TextMeshProUGUI EpicCardsText;

        public GameObject LegendaryCardsObj;
        public TextMeshProUGUI LegendaryCardsText;

        public void InitializeFromConditionalReward(ConditionalRewardLevel3 reward)
        {
            ConditionalRewardExtensions.Amounts amounts = reward.CountRewards();

            SetItem(CoinsObj, CoinsText, amounts.Coins);
            SetItem(DiamondsObj, DiamondsText, amounts.Diamonds);
            SetItem(TotalCardsObj, TotalCardsText, amounts.TotalCards);
            SetItem(CommonCardsObj, CommonCardsText, amounts.CommonCards);
            SetItem(RareCardsObj, RareCardsText, amounts.RareCards);
            SetItem(EpicCardsObj, EpicCardsText, amounts.EpicCards);
            SetItem(LegendaryCardsObj, LegendaryCardsText, amounts.LegendaryCards);
        }

        /// <summary>
        /// The row and its text are shown or hidden together. A max below min is ignored, so the
        /// row shows the min alone.
        /// </summary>
        private void SetItem(GameObject display, TextMeshProUGUI text, ConditionalRewardExtensions.AmountRange range)
        {
            bool show = range.Min > 0 || range.Max > 0;
            if (display != null)
            {
                display.SetActive(show);
            }

            if (text != null)
            {
                text.gameObject.SetActive(show);
                if (show)
                {
                    text.text = range.Min + (range.Max > range.Min ? "-" + range.Max : string.Empty);
                }
            }
        }
    }
}

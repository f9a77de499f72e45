/*
 * Fills a chest preview from a chest ID: the chest's title term, its closed icon and, for each
 * rarity, the card range the chest's conditional reward can yield. CountRewards supplies the
 * minimum and maximum per rarity, and SetItem hides a rarity row when both are zero or less. An
 * unknown chest ID leaves the display unchanged.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    public class ChestDisplay : MonoBehaviour
    {
        public Localize ChestTitle;
        public I2TermSelector WoodenChestTerm;
        public I2TermSelector SilverChestTerm;
        public I2TermSelector GoldChestTerm;
        public I2TermSelector DiamondChestTerm;
        public I2TermSelector LegendaryChestTerm;

        [Space(5)]
        public Image ChestImage;

        public GameObject CommonCardsObj;
        public TextMeshProUGUI CommonCardsText;

        public GameObject RareCardsObj;
        public TextMeshProUGUI RareCardsText;

        public GameObject EpicCardsObj;
        public TextMeshProUGUI EpicCardsText;

        public GameObject LegendaryCardsObj;
        public TextMeshProUGUI LegendaryCardsText;


        public void SetChest(ChestID offerChest)
        {
            Chest chest = (SoccerCurrency.SoccerInstance.GetChest(offerChest));
            if (chest != null)
            {
                if (ChestTitle)
                    SetChestTitle(chest);

                if (ChestImage)
                    ChestImage.sprite = chest.ChestClosedIcon;

                SetRewardsAmount(chest.ConditionalReward);
            }
        }

        private void SetChestTitle(Chest chest)
        {
            ChestTitle.Term = chest.NameTerm.Term;
        }

        /// <summary>
        /// Each rarity gets its minimum as amount and its maximum as upper bound.
        /// </summary>
        private void SetRewardsAmount(ConditionalRewardLevel3 reward)
        {
            ConditionalRewardExtensions.Amounts amounts = reward.CountRewards();
            SetCommon(amounts.CommonCards.Min, amounts.CommonCards.Max);
            SetRare(amounts.RareCards.Min, amounts.RareCards.Max);
            SetEpic(amounts.EpicCards.Min, amounts.EpicCards.Max);
            SetLegendary(amounts.LegendaryCards.Min, amounts.LegendaryCards.Max);
        }

        /// <summary>
        /// max defaults to 0, which shows amount alone; these setters can also be called directly
        /// without a chest.
        /// </summary>
        public void SetCommon(int amount, int max = 0)
        {
            SetItem(CommonCardsObj, CommonCardsText, amount, max);
        }
        public void SetRare(int amount, int max = 0)
        {
            SetItem(RareCardsObj, RareCardsText, amount, max);
        }
        public void SetEpic(int amount, int max = 0)
        {
            SetItem(EpicCardsObj, EpicCardsText, amount, max);
        }
        public void SetLegendary(int amount, int max = 0)
        {
            SetItem(LegendaryCardsObj, LegendaryCardsText, amount, max);
        }

        /// <summary>
        /// Examples: 2 and 5 show "2-5"; 3 and 3 show "3"; 0 and 0 hide the row; 0 and 2 show
        /// "0-2". A max below amount is ignored.
        /// </summary>
        void SetItem(GameObject display, TextMeshProUGUI text, long amount, long maxAmount = 0)
        {
            if (amount <= 0 && maxAmount <= 0)
            {
                display.SetActive(false);
                return;
            }
            display.SetActive(true);
            text.text = amount.ToString() + (maxAmount > amount ? "-" + maxAmount.ToString() : string.Empty);
        }
    }
}

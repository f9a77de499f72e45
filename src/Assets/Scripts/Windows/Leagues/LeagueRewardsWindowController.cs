/*
 * Fills the league rewards window from a LeagueRewardsWindowContext: the league's match coin range
 * and maximum period coins, plus card ranges for four chests set in the inspector. Everything is
 * written once in PrepareToOpenWindow, and the close button listener follows the enabled state.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Utils;
using Assets.Scripts.Windows.Extensions;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;

namespace Assets.Scripts.Windows.Leagues
{
    public class LeagueRewardsWindowController : WindowControllerExtended
    {
        [Serializable]
        public class LeagueRewardsWindowContext
        {
            public MultiplayerLeague League;
        }

        public Button CloseButton;

        public TextMeshProUGUI WoodenChestCardsText;
        public TextMeshProUGUI BronzeChestCardsText;
        public TextMeshProUGUI SilverChestCardsText;
        public TextMeshProUGUI GoldenChestCardsText;
        public TextMeshProUGUI MatchCoinsRewardText;
        public TextMeshProUGUI MaxDailyIncome;

        public Chest WoodenChest;
        public Chest BronzeChest;
        public Chest SilverChest;
        public Chest GoldenChest;

        private MultiplayerLeague _league;

        private void OnEnable()
        {
            // Added on enable and removed on disable, so reactivating never stacks listeners.
            CloseButton.onClick.AddListener(OnCloseClicked);
        }

        private void OnDisable()
        {
            CloseButton.onClick.RemoveListener(OnCloseClicked);
        }

        private void OnCloseClicked()
        {
            CloseWindow();
        }

        protected override internal void PrepareToOpenWindow(object context)
        {
            // The context must be this type; the cast throws for any other, and a null context
            // fails on .League.
            LeagueRewardsWindowContext leagueContext = (LeagueRewardsWindowContext)context;
            _league = leagueContext.League;

            var rewardAmounts = _league.MatchReward.ConditionalReward.CountRewards();
            // The coin reward is shown as min-max, e.g. 10-25.
            MatchCoinsRewardText.text = string.Format("{0}-{1}", rewardAmounts.Coins.Min, rewardAmounts.Coins.Max);

            MaxDailyIncome.text = _league.MaxPeriodCoins.ToString();

            // Card ranges come from the assigned chests, not from the league.
            SetChestText(WoodenChestCardsText, WoodenChest);
            SetChestText(BronzeChestCardsText, BronzeChest);
            SetChestText(SilverChestCardsText, SilverChest);
            SetChestText(GoldenChestCardsText, GoldenChest);
        }

        private void SetChestText(TextMeshProUGUI cardsText, Chest chest)
        {
            var chestTotalCards = chest.ConditionalReward.CountRewards().TotalCards;
            cardsText.text = string.Format("{0}-{1}", chestTotalCards.Min, chestTotalCards.Max);
        }
    }
}

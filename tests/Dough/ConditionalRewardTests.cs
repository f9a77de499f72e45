using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Reward;
using Xunit;

namespace Tests.Dough
{
    [Collection("Engine")]
    public class ConditionalRewardTests : IDisposable
    {
        private readonly TestWorld _world = new TestWorld();

        private static ConditionalRewardLevel2 CurrencyNode(CurrencyID id, long amount, float probability = 100f)
        {
            return new ConditionalRewardLevel2
            {
                Type = ConditionalRewardType.Currency,
                RandomCurrencyAmount = new RandomCurrencyAmount { CurrencyID = id, Amount = amount },
                Probability = probability
            };
        }

        private static ConditionalRewardLevel2 CardNode(CharacterCardID id, int amount)
        {
            return new ConditionalRewardLevel2
            {
                Type = ConditionalRewardType.Card,
                RandomCardAmount = new RandomCardAmount { Type = RandomCardAmount.RewardType.Specific, CardID = id, Amount = amount }
            };
        }

        [Fact]
        public void ChestTreeResolvesToItsCurrencyAndCardAmounts()
        {
            var tree = new ConditionalRewardLevel3 { Type = ConditionalRewardType.AND };
            tree.Rewards.Add(CurrencyNode(CurrencyID.Coins, 50));
            tree.Rewards.Add(CardNode(CharacterCardID.Messi, 3));
            tree.Rewards.Add(CurrencyNode(CurrencyID.Diamonds, 5));
            tree.Rewards.Add(CurrencyNode(CurrencyID.Coins, 25));
            var currencies = new List<CurrencyAmount>();
            var cards = new List<CharacterCardAmount>();

            tree.GenerateRewards(ref currencies, ref cards);

            Assert.Equal(2, currencies.Count);
            Assert.Equal((CurrencyID.Coins, 75L), (currencies[0].ID, currencies[0].Value));
            Assert.Equal((CurrencyID.Diamonds, 5L), (currencies[1].ID, currencies[1].Value));
            CharacterCardAmount card = Assert.Single(cards);
            Assert.Equal((CharacterCardID.Messi, 3), (card.CardID, card.Value));
        }

        [Fact]
        public void NodeWithNoChanceGrantsNothing()
        {
            var tree = new ConditionalRewardLevel3 { Type = ConditionalRewardType.AND };
            tree.Rewards.Add(CurrencyNode(CurrencyID.Coins, 50));
            tree.Rewards.Add(CurrencyNode(CurrencyID.Diamonds, 5, 0f));
            var currencies = new List<CurrencyAmount>();
            var cards = new List<CharacterCardAmount>();

            tree.GenerateRewards(ref currencies, ref cards);

            CurrencyAmount coins = Assert.Single(currencies);
            Assert.Equal(CurrencyID.Coins, coins.ID);
            Assert.Empty(cards);
        }

        [Fact]
        public void OrNodeGrantsExactlyOneChildPickedByWeight()
        {
            var choice = new ConditionalRewardLevel2 { Type = ConditionalRewardType.OR };
            choice.Rewards.Add(new ConditionalRewardLevel1
            {
                Type = ConditionalRewardType.Currency,
                RandomCurrencyAmount = new RandomCurrencyAmount { CurrencyID = CurrencyID.Coins, Amount = 10 },
                Probability = 0f
            });
            choice.Rewards.Add(new ConditionalRewardLevel1
            {
                Type = ConditionalRewardType.Currency,
                RandomCurrencyAmount = new RandomCurrencyAmount { CurrencyID = CurrencyID.Diamonds, Amount = 2 },
                Probability = 30f
            });

            for (int i = 0; i < 50; i++)
            {
                var currencies = new List<CurrencyAmount>();
                var cards = new List<CharacterCardAmount>();
                choice.GenerateRewards(ref currencies, ref cards);
                CurrencyAmount granted = Assert.Single(currencies);
                Assert.Equal((CurrencyID.Diamonds, 2L), (granted.ID, granted.Value));
            }
        }

        public void Dispose()
        {
            _world.Dispose();
        }
    }
}

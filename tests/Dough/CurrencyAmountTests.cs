using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Xunit;

namespace Tests.Dough
{
    [Collection("Engine")]
    public class CurrencyAmountTests : IDisposable
    {
        private readonly TestWorld _world = new TestWorld();

        [Fact]
        public void RandomAmountReachesBothEndsOfItsRangeAndNoFurther()
        {
            var rule = new RandomCurrencyAmount { CurrencyID = CurrencyID.Coins, IsRandom = true, MinAmount = 10, MaxAmount = 20 };
            var seen = new HashSet<long>();

            for (int i = 0; i < 1000; i++)
            {
                CurrencyID id;
                long amount;
                rule.GetCurrencyAmount(out id, out amount);
                Assert.Equal(CurrencyID.Coins, id);
                Assert.InRange(amount, 10, 20);
                seen.Add(amount);
            }

            Assert.Contains(10L, seen);
            Assert.Contains(20L, seen);
        }

        [Fact]
        public void AmountsOfOneCurrencyAreMergedAndEmptyOnesDropped()
        {
            var amounts = new List<CurrencyAmount>();

            CurrencyAmount.AddCurrencyAmount(ref amounts, CurrencyID.Coins, 20);
            CurrencyAmount.AddCurrencyAmount(ref amounts, CurrencyID.Coins, 30);
            CurrencyAmount.AddCurrencyAmount(ref amounts, CurrencyID.Diamonds, 0);
            CurrencyAmount.AddCurrencyAmount(ref amounts, CurrencyID.Undefined, 5);

            CurrencyAmount coins = Assert.Single(amounts);
            Assert.Equal(50, coins.Value);
        }

        public void Dispose()
        {
            _world.Dispose();
        }
    }
}

using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using UnityEngine;
using Xunit;

namespace Tests.Dough
{
    [Collection("Engine")]
    public class PiggyBankTests : IDisposable
    {
        private readonly TestWorld _world = new TestWorld();

        private readonly PiggyBankManager _piggy;

        public PiggyBankTests()
        {
            new GameObject("Currency").AddComponent<SoccerCurrency>();
            _piggy = new GameObject("PiggyBank").AddComponent<PiggyBankManager>();
            _piggy.TierIDs = new List<string> { "small" };
            _piggy.TierDefinitions = new Dictionary<string, PiggyBankTierDefinition>
            {
                { "small", new PiggyBankTierDefinition { ProductID = "piggy_small", capacity = 100 } }
            };
            _piggy.CurrentTier = 0;
            Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, 1000);
        }

        [Fact]
        public void SpentCoinsAreSavedUpToTheTierCapacity()
        {
            var fullStates = new List<bool>();
            _piggy.SignalOnPiggyBankFull.AddListener(fullStates.Add);

            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, 60);
            Assert.Equal(60, _piggy.Balance);
            Assert.False(_piggy.IsFull);

            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, 60);
            Assert.Equal(100, _piggy.Balance);
            Assert.True(_piggy.IsFull);
            Assert.Equal(new[] { true }, fullStates);
        }

        [Fact]
        public void SuppressedSpendsAndOtherCurrenciesAreNotSaved()
        {
            _piggy.IsSupressedSemaphor = true;
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, 40);
            _piggy.IsSupressedSemaphor = false;
            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, 10);
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Diamonds, 10);
            Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, 40);

            Assert.Equal(0, _piggy.Balance);
            Assert.Equal(1000, Currency.Instance.Coins);
        }

        public void Dispose()
        {
            _world.Dispose();
        }
    }
}

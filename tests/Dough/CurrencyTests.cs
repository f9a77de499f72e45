using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using PlayFab.ClientModels;
using Stubs.Engine;
using UnityEngine;
using Xunit;

namespace Tests.Dough
{
    [Collection("Engine")]
    public class CurrencyTests : IDisposable
    {
        private readonly TestWorld _world = new TestWorld();

        private static SoccerCurrency NewWallet()
        {
            return new GameObject("Currency").AddComponent<SoccerCurrency>();
        }

        [Fact]
        public void BalanceIsRaisedAndSpent()
        {
            var wallet = NewWallet();
            var changes = new List<(CurrencyID id, long amount, long difference)>();
            Currency.Instance.SignalOnCurrencyChange.AddListener((id, amount, difference, position) => changes.Add((id, amount, difference)));

            Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, 100);
            bool spent = Currency.Instance.SpendCurrencyLocal(new CurrencyAmount(CurrencyID.Coins, 30));

            Assert.Same(wallet, Currency.Instance);
            Assert.True(spent);
            Assert.Equal(70, Currency.Instance.Coins);
            Assert.Equal(new[] { (CurrencyID.Coins, 100L, 100L), (CurrencyID.Coins, 70L, -30L) }, changes);
        }

        [Fact]
        public void SpendAboveTheBalanceIsRefused()
        {
            NewWallet();
            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, 20);
            int changes = 0;
            Currency.Instance.SignalOnCurrencyChange.AddListener((id, amount, difference, position) => changes++);

            bool spentLocal = Currency.Instance.SpendCurrencyLocal(CurrencyID.Diamonds, 21);
            bool spent = Currency.Instance.SpendCurrency(CurrencyID.Diamonds, 50);

            Assert.False(spentLocal);
            Assert.False(spent);
            Assert.Equal(20, Currency.Instance.Diamonds);
            Assert.False(Currency.Instance.HasEnoughCurrency(CurrencyID.Diamonds, 21));
            Assert.Equal(0, changes);
        }

        [Fact]
        public void SavedBalancesComeBackOnTheNextStart()
        {
            NewWallet();
            Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, 250);
            Currency.Instance.AddCurrencyLocal(CurrencyID.Energy, 7);
            Currency.Instance.Save();

            Engine.Reset();
            var wallet = NewWallet();

            Assert.Equal(250, wallet.GetCurrency(CurrencyID.Coins));
            Assert.Equal(7, wallet.GetCurrency(CurrencyID.Energy));
            Assert.Equal(0, wallet.GetCurrency(CurrencyID.Diamonds));
        }

        [Fact]
        public void ServerBalanceReplacesTheLocalOne()
        {
            NewWallet();
            Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, 500);
            long difference = 0;
            Currency.Instance.SignalOnCurrencyChange.AddListener((id, amount, diff, position) => difference = diff);

            Currency.Instance.SetCurrency(Currency.Instance.AbbreviationToCurrencyID["CN"], 120);

            Assert.Equal(120, Currency.Instance.Coins);
            Assert.Equal(-380, difference);
        }

        [Fact]
        public void PriceIsReadFromThePriceTable()
        {
            NewWallet();
            Currency.Instance.SetPriceTitleData("{\"RP\":{\"ID\":\"DM\",\"Amount\":10},\"CCP\":{\"ID\":\"Coins\",\"Amount\":40}}");

            CurrencyAmount revive = Currency.GetPrice(PriceNames.RevivePrice);
            CurrencyAmount card = Currency.GetPrice(PriceNames.CommonCardPrice);
            revive.Value *= 3;

            Assert.Equal(CurrencyID.Diamonds, revive.ID);
            Assert.Equal(10, Currency.GetPrice(PriceNames.RevivePrice).Value);
            Assert.Equal(CurrencyID.Coins, card.ID);
            Assert.Equal(40, card.Value);
            Assert.Equal("RP", Currency.GetPriceNameAbbreviations(PriceNames.RevivePrice));
            Assert.Null(Currency.GetPrice(PriceNames.CreateClanFee));
        }

        [Fact]
        public void BundleContentsAndPricesComeFromTheCatalog()
        {
            NewWallet();
            var items = new List<CatalogItem>
            {
                new CatalogItem
                {
                    ItemId = "coins_pack",
                    Bundle = new CatalogItemBundleInfo
                    {
                        BundledVirtualCurrencies = new Dictionary<string, uint> { { "CN", 500 } },
                        BundledItems = new List<string> { "Shield", "Shield" }
                    },
                    VirtualCurrencyPrices = new Dictionary<string, uint> { { "DM", 50 }, { "RM", 199 } },
                    CustomData = "{\"Duration\":\"24\",\"IncomeMultiplier\":2}"
                }
            };

            Assert.False(Currency.Instance.IsLoadedFromServer);
            Currency.Instance.LoadBundles(items);
            BundleInfo bundle = Currency.Instance.GetBundleInfo("coins_pack");

            Assert.True(Currency.Instance.IsLoadedFromServer);
            Assert.Equal(CurrencyID.Coins, Assert.Single(bundle.ContentCurrencies).ID);
            Assert.Equal(500, bundle.ContentCurrencies[0].Value);
            Assert.Equal(2, bundle.ContentItems["Shield"]);
            CurrencyAmount price = Assert.Single(bundle.VirtualPrices);
            Assert.Equal(CurrencyID.Diamonds, price.ID);
            Assert.Equal(50, price.Value);
            Assert.Equal("24", bundle.CustomData["Duration"]);
            Assert.Equal("2", bundle.CustomData["IncomeMultiplier"]);
            Assert.Null(Currency.Instance.GetBundleInfo("unknown"));
        }

        public void Dispose()
        {
            _world.Dispose();
        }
    }
}

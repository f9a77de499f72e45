using static SurrenderedStart;
using static ServerPlayers;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Windows;
using DorlaVia.View.Window;
using Example;
using PlayFab.Json;
using Stubs.Engine;
using Stubs.PlayFab;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop as a player reaches it from the main screen: its tabs, the diamonds-for-coins exchange (and its refusal,
/// which opens the shop on the diamonds), a daily card offer bought with coins or for a rewarded video (also a free slot renewed after it sold out), free coins once their timer has run out (also a timer kept from an earlier session), and a real-money purchase that the store stand-in declines.
/// </summary>
[Collection("Engine")]
public class ShopTests
{
    [Fact]
    public void TheShopOpensFromTheMainScreenOnTheChestsTabAndSwitchesTabs()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("NavigationBar/Shop");
            Assert.True(IsOpen(WindowID.Shop), LastLog());
            Assert.Equal(new[] { true, false, false, false }, TabStates());

            Click("Shop/Tabs/Coins");
            Assert.Equal(new[] { false, false, false, true }, TabStates());
            Click("Shop/Tabs/Diamonds");
            Assert.Equal(new[] { false, false, true, false }, TabStates());
        }
    }

    [Fact]
    public void DiamondsExchangedForCoinsChangeTheBalancesOnTheClientAndTheServerAndLogTheSpend()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("NavigationBar/Shop");
            Click("Shop/Scroller/Content/Coins/CoinsSmall");
            Engine.RunFrames(3);

            Assert.Equal(1000, Currency.Instance.Coins);
            Assert.Equal(10, Currency.Instance.Diamonds);
            Assert.Equal(1000, Accounts.Balance(Accounts.Current(), "CN"));
            Assert.Equal(10, Accounts.Balance(Accounts.Current(), "DM"));
            Assert.True(IsOpen(WindowID.BoughtCurrency));
            Assert.Contains(EngineLog.History, line => line.Contains("spend_virtual_currency {context=ShopVC, item_name=coins_pack_small"));
        }
    }

    [Fact]
    public void AnExchangeWithoutEnoughDiamondsBuysNothingAndOpensTheShopOnTheDiamondsTab()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("NavigationBar/Shop");
            Click("Shop/Scroller/Content/Coins/CoinsBig");
            Engine.RunFrames(3);

            Assert.Equal(500, Currency.Instance.Coins);
            Assert.Equal(20, Currency.Instance.Diamonds);
            Assert.Equal(20, Accounts.Balance(Accounts.Current(), "DM"));
            var shops = Game.WindowMgr.OpenedWindows.Where(w => w.WindowDefinition.ID == WindowID.Shop).ToList();
            Assert.Equal(2, shops.Count);
            var second = (NewShopWindowController) shops[1].WindowController;
            Assert.True(second.DiamondTabButton.State);
            Assert.False(second.ChestTabButton.State);
        }
    }

    [Fact]
    public void ARealMoneyPurchaseIsDeclinedByTheStoreAndEndsInTheListenersFailurePath()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("NavigationBar/Shop");
            Click("Shop/Scroller/Content/Diamonds/GemsSmall");
            Engine.RunFrames(3);

            Assert.Equal(20, Currency.Instance.Diamonds);
            Assert.Equal(20, Accounts.Balance(Accounts.Current(), "DM"));
            Assert.False(IsOpen(WindowID.BoughtCurrency));
            Assert.Contains(EngineLog.History, line => line.Contains("[APlayfabPurchaseListener] Product 'gems_pack_small' - purchase failed! Reason: PaymentDeclined"));
            Assert.Null(DorlaVia.Purchasing.IAPManager.Instance.CurrentPurchaseID);
        }
    }

    [Fact]
    public void ADailyCardOfferIsBoughtWithCoinsAtARisingPriceAndTheServerTakesTheCoinsOnClose()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("NavigationBar/Shop");
            Click("Shop/Scroller/Content/Offers/Card3/BuyButton");
            Assert.True(IsOpen(WindowID.OfferPlayer), LastLog());
            Assert.Equal(200, UiDriver.Find("OfferPlayer/BuyBtnCurrency").GetComponent<CurrencyDisplay>().Amount);

            Click("OfferPlayer/BuyBtn");
            Assert.Equal(300, Currency.Instance.Coins);
            Assert.Equal(400, UiDriver.Find("OfferPlayer/BuyBtnCurrency").GetComponent<CurrencyDisplay>().Amount);
            Assert.Equal("49", UiDriver.Find("OfferPlayer/CardLeft").GetComponent<TMPro.TextMeshProUGUI>().text);

            Click("OfferPlayer/CloseBtn");
            Engine.RunFrames(3);
            Assert.Equal(300, Accounts.Balance(Accounts.Current(), "CN"));
            string card = OfferManager.Instance.cardOffers[2].cardID.ToString();
            Assert.Contains(EngineLog.History, line => line.Contains("card_purchased {character=" + card + ", price=200}"));
            // A new card: one copy on the client, the card itself and the copy on the server.
            Assert.Equal(1, CharacterCard.GetCachedCard(card).Data.NumOfCardsOwned);
            Assert.Equal(2, Accounts.FindItem(Accounts.Current(), card).RemainingUses);
        }
    }

    [Fact]
    public void TheFirstDailyCardOfferIsGivenForAWatchedRewardedVideoWithoutCoins()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Assert.True(Engine.RunUntil(() => DorlaVia.Adverts.AAdsManager.Instance.IsRewardedVideoReady, 10f), LastLog());
            Click("NavigationBar/Shop");
            Click("Shop/Scroller/Content/Offers/Card1/BuyButton");
            Click("OfferPlayer/VideoButton");
            Engine.RunFrames(3);

            Assert.Equal(500, Currency.Instance.Coins);
            Assert.Equal("99", UiDriver.Find("OfferPlayer/CardLeft").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Contains(EngineLog.History, line => line.Contains("video_ad_watched {context=FreeCommonCard}"));
        }
    }

    [Fact]
    public void ASoldOutFreeSlotShowsItsBuyButtonAgainWhenTheDailyCardsRenewAndItsCardIsClaimedForAVideo()
    {
        using (new TestWorld())
        {
            ThisDevice("Buyer", 6, 0);
            StartAtMainScreen();
            // Earlier play this period took every copy of the first slot's card (a common: 100).
            PlayerRecord player = Accounts.Current();
            var period = PlayFabSimpleJson.DeserializeObject<JsonObject>(player.ReadOnlyData["PeriodData"].Value);
            var slot = (JsonObject) ((JsonObject) period["Cards"])["0"];
            slot[slot.Keys.First()] = 100;
            Accounts.SetReadOnlyData(player, "PeriodData", PlayFabSimpleJson.SerializeObject(period));
            PlayFabServer.Save();
            Engine.Reset();
            StartAtMainScreen();
            Assert.True(Engine.RunUntil(() => DorlaVia.Adverts.AAdsManager.Instance.IsRewardedVideoReady, 10f), LastLog());
            Click("NavigationBar/Shop");
            Assert.Null(UiDriver.Find("Shop/Scroller/Content/Offers/Card1/BuyButton"));

            // A day on, the period renews with new daily cards.
            PlayFabServer.TimeShift = System.TimeSpan.FromDays(1);
            OfferManager.PeriodTimerRef.ExpireTimer();
            Engine.RunFrames(3);
            Assert.NotNull(UiDriver.Find("Shop/Scroller/Content/Offers/Card1/BuyButton"));
            Click("Shop/Scroller/Content/Offers/Card1/BuyButton");
            Click("OfferPlayer/VideoButton");
            Engine.RunFrames(3);
            Assert.Equal("99", Text("OfferPlayer/CardLeft"));
            Assert.Equal(500, Currency.Instance.Coins);
            PlayFabServer.TimeShift = System.TimeSpan.Zero;
        }
    }

    [Fact]
    public void FreeCoinsAreClaimedWhenTheirTimerHasRunOutAndTheTimerStartsAgain()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("NavigationBar/Shop");
            var shop = (NewShopWindowController) Game.WindowMgr.OpenedWindows.First(w => w.WindowDefinition.ID == WindowID.Shop).WindowController;
            Assert.Null(UiDriver.Find("Shop/Scroller/Content/Coins/FreeCoins/Claim"));

            shop.FreeOfferTimer.ExpireTimer();
            Engine.RunFrames(2);
            Click("Shop/Scroller/Content/Coins/FreeCoins/Claim");
            Assert.True(IsOpen(WindowID.FreeCurrency), LastLog());
            Click("FreeCurrency/ClaimButton");
            Engine.RunFrames(3);

            Assert.Equal(550, Currency.Instance.Coins);
            Assert.False(IsOpen(WindowID.FreeCurrency));
            Assert.Equal(DorlaVia.Timer.TimerController.TimerState.Running, shop.FreeOfferTimer.State);
        }
    }

    [Fact]
    public void FreeCoinsWhoseSavedTimerHasRunOutAreClaimableAtTheShopsFirstOpening()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            DorlaVia.Timer.TimerManager.Instance.tm.CreateTimer(Assets.Scripts.Timers.FreeOfferTimerController.FreeOfferTimerID, 0);
            Click("NavigationBar/Shop");
            Assert.NotNull(UiDriver.Find("Shop/Scroller/Content/Coins/FreeCoins/Claim"));
        }
    }

    /// <summary>Whether each tab (chests, offers, diamonds, coins) is lit.</summary>
    private static bool[] TabStates()
    {
        return new[] { "Chests", "Offers", "Diamonds", "Coins" }
            .Select(t => UiDriver.Find("Shop/Tabs/" + t).GetComponent<Assets.Scripts.Graphic.Buttons.CustomButtonEnabler>().State)
            .ToArray();
    }
}

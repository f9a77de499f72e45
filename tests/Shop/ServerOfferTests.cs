using static SurrenderedStart;
using static ServerPlayers;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Playfab;
using Assets.Scripts.Timers;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;

/// <summary>
/// The server's special offers as a returning player with six won league matches meets them on the main screen
/// (the title data's card offer, then its coin multiplier), bought with diamonds or refused without enough; and the
/// interstitial that the result window's Next shows once more matches than MatchesPlayedForInterstitial are played.
/// </summary>
[Collection("Engine")]
public class ServerOfferTests
{
    private static PlayerRecord StartWithSixWins(int diamonds)
    {
        ThisDevice("Buyer", 6, 0).Currencies["DM"] = diamonds;
        PlayFabServer.Save();
        StartAtMainScreen();
        return Accounts.Current();
    }

    [Fact]
    public void TheCardOfferIsBoughtWithDiamondsOnClientAndServerAndItsCountdownEnds()
    {
        using (new TestWorld())
        {
            PlayerRecord player = StartWithSixWins(100);
            Assert.True(IsOpen(WindowID.ServerOffer), LastLog());
            Assert.Equal("25", Text("ServerOffer/CardOffer/PriceAfter/AmountText"));
            Assert.NotNull(QUAROVIOTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID("offer_giroud_cards"));

            Click("ServerOffer/BuyButton");
            Engine.RunFrames(3);
            Assert.Equal(75, Currency.Instance.Diamonds);
            Assert.Equal(75, Accounts.Balance(player, "DM"));
            Assert.Equal(6, player.Inventory.Where(i => i.ItemId == "Giroud").Sum(i => i.RemainingUses ?? 0));
            Assert.DoesNotContain(ServerSpecialOfferManager.Instance.AvailableOffers, o => o.ID == "offer_giroud_cards");

            Click("ServerOffer/CardClaimButton");
            Engine.RunFrames(2);
            Assert.False(IsOpen(WindowID.ServerOffer));
            // Five new cards: the client counts them, the server holds them and the card itself.
            Assert.Equal(5, CharacterCard.GetCachedCard("Giroud").Data.NumOfCardsOwned);
        }
    }

    [Fact]
    public void WithoutEnoughDiamondsNothingIsBoughtAndTheSmallestDiamondPackIsOffered()
    {
        using (new TestWorld())
        {
            PlayerRecord player = StartWithSixWins(20);
            Click("ServerOffer/BuyButton");
            Engine.RunFrames(3);

            Assert.True(IsOpen(WindowID.SingleOffer), LastLog());
            Assert.Equal("50", Text("SingleOffer/VCOfferAmount/AmountText"));
            Assert.Equal(20, Currency.Instance.Diamonds);
            Assert.Equal(20, Accounts.Balance(player, "DM"));
            Assert.True(IsOpen(WindowID.ServerOffer));
        }
    }

    [Fact]
    public void TheCoinMultiplierOfferDoublesTheDailyRewardsCoinsOnClientAndServer()
    {
        using (new TestWorld())
        {
            PlayerRecord player = StartWithSixWins(100);
            Click("ServerOffer/CloseButton");
            Engine.RunFrames(2);
            Assert.True(IsOpen(WindowID.ServerOffer));
            Assert.Contains("server_special_offer_shown {offerID=offer_coin_income}", EngineLog.History.Last(l => l.Contains("offerID")));

            Click("ServerOffer/BuyButton");
            Engine.RunFrames(3);
            Assert.Equal(2, GlobalData.ApplicationData.CoinsMultiplier);
            Assert.Equal(70, Accounts.Balance(player, "DM"));
            Assert.Contains("\"multiplier\":2", player.ReadOnlyData["CoinMultiplier"].Value);

            long past = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
            Accounts.SetReadOnlyData(player, "DailyRew", "{\"ActualReward\":0,\"Timer\":" + past + ",\"AllTimeIndex\":0}");
            Game.DailyRewardsMgr.DailyTimer.ExpireTimer();
            Engine.RunFrames(2);
            Click("Main/DailyReward");
            Click("DailyRewards/Days/Day1");
            Engine.RunFrames(3);
            Assert.Equal(700, Currency.Instance.Coins);
            Assert.Equal(700, Accounts.Balance(player, "CN"));
        }
    }

    [Fact]
    public void OffersShowOneAtEachFocusInListOrderThenNotAgainThisAppOpenAndAnExpiredOneIsDropped()
    {
        using (new TestWorld())
        {
            StartWithSixWins(20);
            Click("ServerOffer/CloseButton");
            Assert.True(IsOpen(WindowID.ServerOffer));
            Click("ServerOffer/CloseButton");
            Assert.False(IsOpen(WindowID.ServerOffer));
            Assert.Equal(GlobalData.ApplicationData.AppOpenCount, GlobalData.ApplicationData.ServerOfferLastShown);
            Click("NavigationBar/Shop");
            Click("Shop/Close");
            Assert.False(IsOpen(WindowID.ServerOffer));

            QUAROVIOTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID("offer_coin_income").ExpireTimer();
            Assert.Equal(new[] { "offer_giroud_cards" }, ServerSpecialOfferManager.Instance.AvailableOffers.Select(o => o.ID));
        }
    }

    [Fact]
    public void AtALaterStartTheOffersShowAgainOnceTheSavedShowTimeHasPassed()
    {
        using (new TestWorld())
        {
            StartWithSixWins(20);
            Click("ServerOffer/CloseButton");
            Click("ServerOffer/CloseButton");
            // The saved show time (kept as ISO text) an hour back, as after the offers' spacing.
            GlobalData.ApplicationData.ServerOfferLastShownTime = System.DateTime.Now.AddHours(-1);
            GlobalData.ApplicationDS.Save();

            Engine.Reset();
            StartAtMainScreen();
            Assert.True(IsOpen(WindowID.ServerOffer), LastLog());
        }
    }

    [Fact]
    public void PastTheMatchCountTheResultWindowsNextShowsAnInterstitial()
    {
        using (new TestWorld())
        {
            StartWithSixWins(20);
            Click("ServerOffer/CloseButton");
            Click("ServerOffer/CloseButton");
            Engine.RunFrames(30 * 6);
            int shown = Stubs.Ads.AdService.ShownCount;

            Click("Main/Battle/StartMatch");
            Engine.RunFrames(60);
            SurrenderAndContinue();

            Assert.Equal(shown + 1, Stubs.Ads.AdService.ShownCount);
            Assert.Contains(EngineLog.History, line => line.Contains("Interstitial shown (AfterLevel)"));
        }
    }
}

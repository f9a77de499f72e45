using static SurrenderedStart;
using DorlaVia.Purchasing;
using Stubs.Engine;
using Xunit;

/// <summary>
/// The shop's subscription offer (from the server's SubscriptionDefsV43), unbought, and the settings window's restore
/// button, which the code runs only on Apple platforms: elsewhere it ends at once.
/// </summary>
[Collection("Engine")]
public class SubscriptionTests
{
    [Fact]
    public void TheShopsSubscriptionOfferShowsTheServersDailyDiamondsAndNoClaimUnbought()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("NavigationBar/Shop");

            Assert.Equal("20", ServerPlayers.Text("Offers/Subscription/AmountPerDay"));
            Assert.NotNull(UiDriver.Find("Offers/Subscription/BuyButton"));
            Assert.Null(UiDriver.Find("Offers/Subscription/ClaimButton"));
        }
    }

    [Fact]
    public void RestoreOutsideApplePlatformsEndsAtOnceWithNothingRestored()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("Main/Settings");
            Click("GlobalSettings/RestorePurchases");

            Assert.Contains(EngineLog.History, line => line.Contains("[IAPManager] Restoring transactions..."));
            Assert.False(IAPManager.Instance.RestoringTransactions);
            Assert.DoesNotContain(EngineLog.History, line => line.Contains("Transactions restored"));
        }
    }
}

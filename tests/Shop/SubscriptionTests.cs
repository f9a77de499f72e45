using Assets.Scripts.Core.Dough;
using DorlaVia.Purchasing;
using Stubs.Engine;
using Xunit;

/// <summary>
/// The shop's subscription offer (from the server's SubscriptionDefsV43), whose purchase the store stand-in declines,
/// and the settings window's restore button, which the code runs only on Apple platforms: elsewhere it ends at once.
/// </summary>
[Collection("Engine")]
public class SubscriptionTests
{
    [Fact]
    public void TheShopsSubscriptionOfferIsDeclinedAsUnpaidAndGivesNothing()
    {
        using (new TestWorld())
        {
            PiggyBankWindowTests.StartOnMainScreen();
            PiggyBankWindowTests.Click("NavigationBar/Shop");
            Assert.Equal("20", ServerPlayers.Text("Offers/Subscription/AmountPerDay"));

            PiggyBankWindowTests.Click("Offers/Subscription/BuyButton");
            Engine.RunFrames(3);

            Assert.Contains(EngineLog.History, line => line.Contains("[APlayfabPurchaseListener] Product 'sub_weekly_diamonds' - purchase failed! Reason: PaymentDeclined"));
            Assert.Equal(20, Currency.Instance.Diamonds);
            Assert.Null(UiDriver.Find("Offers/Subscription/ClaimButton"));
            Assert.Null(IAPManager.Instance.CurrentPurchaseID);
        }
    }

    [Fact]
    public void RestoreOutsideApplePlatformsEndsAtOnceWithNothingRestored()
    {
        using (new TestWorld())
        {
            PiggyBankWindowTests.StartOnMainScreen();
            PiggyBankWindowTests.Click("Main/Settings");
            PiggyBankWindowTests.Click("GlobalSettings/RestorePurchases");

            Assert.Contains(EngineLog.History, line => line.Contains("[IAPManager] Restoring transactions..."));
            Assert.False(IAPManager.Instance.RestoringTransactions);
            Assert.DoesNotContain(EngineLog.History, line => line.Contains("Transactions restored"));
        }
    }
}

using static SurrenderedStart;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using DorlaVia.Purchasing;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;

/// <summary>
/// The piggy bank from the main screen's top bar: coins spent in the shop fill it, the free break and the claim hand
/// them back (client and server); once the free break is used, only the paid break's validated purchase breaks it.
/// </summary>
[Collection("Engine")]
public class PiggyBankWindowTests
{
    [Fact]
    public void CoinsSpentOnACardOfferFillThePiggyBankWhichBreaksForFreeAndIsClaimed()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Click("NavigationBar/Shop");
            Click("Shop/Scroller/Content/Offers/Card3/BuyButton");
            Click("OfferPlayer/BuyBtn");
            Click("OfferPlayer/CloseBtn");
            Click("Shop/Close");
            Assert.Equal(200, PiggyBankManager.Instance.Balance);

            Click("Top/PiggyBank");
            Assert.Equal("200", Text("PiggyBank/Balance/Text"));
            Click("PiggyBank/BreakButtonFree");
            Assert.NotNull(UiDriver.Find("PiggyBank/PiggyBroken"));
            Click("PiggyBank/ClaimButton");
            Engine.RunFrames(3);

            Assert.Equal(500, Currency.Instance.Coins);
            Assert.Equal(500, Accounts.Balance(Accounts.Current(), "CN"));
            Assert.Equal(0, PiggyBankManager.Instance.Balance);
            Assert.False(IsOpen(WindowID.PiggyBank));
        }
    }

    [Fact]
    public void OnceTheFreeBreakIsUsedOnlyAValidatedPurchaseBreaksThePiggyBank()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            PiggyBankManager.Instance.GetFreePiggy();
            Click("Top/PiggyBank");
            Assert.Null(UiDriver.Find("PiggyBank/BreakButtonFree"));

            Assert.NotNull(UiDriver.Find("PiggyBank/BreakButtonPaid"));
            Assert.Null(UiDriver.Find("PiggyBank/PiggyBroken"));

            IAPManager.Instance.OnValidationResult.Dispatch(IAPManager.Instance.GetProduct("piggy_tier1"), true, null);
            Assert.NotNull(UiDriver.Find("PiggyBank/PiggyBroken"));
            Assert.NotNull(UiDriver.Find("PiggyBank/ClaimButton"));
        }
    }

    private static string Text(string path)
    {
        return UiDriver.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }
}

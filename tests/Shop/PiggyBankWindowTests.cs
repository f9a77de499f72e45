using static SurrenderedStart;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using DorlaVia.Purchasing;
using DorlaVia.View.Window;
using Example;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;

/// <summary>
/// The piggy bank from the main screen's top bar: coins spent in the shop fill it, the free break and the claim hand
/// them back (client and server); once the free break is used, the paid break is declined by the store stand-in and
/// the piggy bank stays whole, while a validated purchase would break it.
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
    public void APaidBreakIsDeclinedAsUnpaidAndOnlyAValidatedPurchaseBreaksThePiggyBank()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            PiggyBankManager.Instance.GetFreePiggy();
            Click("Top/PiggyBank");
            Assert.Null(UiDriver.Find("PiggyBank/BreakButtonFree"));

            Click("PiggyBank/BreakButtonPaid");
            Engine.RunFrames(3);
            Assert.Contains(EngineLog.History, line => line.Contains("[APlayfabPurchaseListener] Product 'piggy_tier1' - purchase failed! Reason: PaymentDeclined"));
            Assert.Null(UiDriver.Find("PiggyBank/PiggyBroken"));
            Assert.NotNull(UiDriver.Find("PiggyBank/BreakButtonPaid"));

            IAPManager.Instance.OnValidationResult.Dispatch(IAPManager.Instance.GetProduct("piggy_tier1"), true, null);
            Assert.NotNull(UiDriver.Find("PiggyBank/PiggyBroken"));
            Assert.NotNull(UiDriver.Find("PiggyBank/ClaimButton"));
        }
    }

    private static string Text(string path)
    {
        return UiDriver.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    /// <summary>A first start whose league match is surrendered; the result window's Next leads to the main screen.</summary>
    internal static void StartOnMainScreen()
    {
        PlayFabServer.EndSession();
        FreshProcess.Reset();
        var launcher = new Launcher();
        launcher.Start();
        Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f));
        Engine.RunFrames(2);
        Click("Options");
        Click("SurrenderButton");
        Click("YesButton");
        Assert.True(Engine.RunUntil(() => IsOpen(WindowID.AfterLevel) && UiDriver.Find("AfterLevel/Next") != null, 10f));
        Click("AfterLevel/Next");
        Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Main", 5f));
        Engine.RunFrames(2);
    }

    internal static void Click(string path)
    {
        string result = UiDriver.Click(path);
        Assert.DoesNotContain("no active object", result);
        Engine.RunFrames(1);
    }
}

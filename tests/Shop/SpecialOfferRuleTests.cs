using static SurrenderedStart;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using Stubs.Purchasing;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The timed special offer: the launch scene's starter pack opens from the second match's result window, its main
/// screen button reopens it, the store stand-in declines the payment and a paid purchase (a paying store set here
/// only) grants it; and its choice (OfferManager.GetNewActualOffer): a pack shows at exactly its number of played
/// matches, in list order, and never again once bought.
/// </summary>
[Collection("Engine")]
public class SpecialOfferRuleTests
{
    [Fact]
    public void TheSecondMatchsNextOpensTheStarterPackWhichTheMainButtonReopensAndADeclinedPaymentKeeps()
    {
        using (new TestWorld())
        {
            OpenOfferAfterTheSecondMatch();
            Assert.Equal("+1000", Text("SpecialOffer/Item1/Amount"));
            Assert.Equal("+50", Text("SpecialOffer/Item2/Amount"));
            Assert.Equal("-50%", UiDriver.Find("SpecialOffer/Discount").GetComponent<UnityEngine.UI.Text>().text);
            Click("SpecialOffer/CloseButton");
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == "Main", 5f), LastLog());
            Engine.RunFrames(2);

            Click("Main/SpecialOffer");
            Assert.True(IsOpen(WindowID.SpecialOffer), LastLog());
            Click("SpecialOffer/PurchaseButton");
            Engine.RunFrames(2);
            Assert.True(OfferManager.Instance.RewardTimerRunning);
            Assert.Equal(500, Currency.Instance.Coins);
            Assert.Equal(500, Accounts.Balance(Accounts.Current(), "CN"));
            Click("SpecialOffer/CloseButton");
            Assert.NotNull(UiDriver.Find("Main/SpecialOffer"));
        }
    }

    [Fact]
    public void APaidStarterPackGrantsItsCoinsAndDiamondsOnClientAndServerAndIsNotOfferedAgain()
    {
        using (new TestWorld())
        {
            OpenOfferAfterTheSecondMatch();
            Store.BackEnd = new PayingStore();
            PlayFabServer.ReceiptValidator = (json, signature) => true;
            Click("SpecialOffer/PurchaseButton");
            Engine.RunFrames(3);

            Assert.Equal(1500, Currency.Instance.Coins);
            Assert.Equal(70, Currency.Instance.Diamonds);
            Assert.Equal(1500, Accounts.Balance(Accounts.Current(), "CN"));
            Assert.Equal(70, Accounts.Balance(Accounts.Current(), "DM"));
            Assert.True(IsOpen(WindowID.BoughtCurrency), LastLog());
            Assert.Contains("starter_pack", GlobalData.ApplicationData.BoughtOffersList);
            Assert.Null(OfferManager.Instance.GetNewActualOffer());
        }
    }

    [Fact]
    public void APackIsChosenAtItsMatchCountInListOrderAndNotOnceBought()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            RewardPack later = Pack("later", 2);
            RewardPack starter = Pack("starter", 1);
            RewardPack special = Pack("special", 1);
            OfferManager.Instance.SpecialOffers = new List<RewardPack> { later, starter, special };
            Assert.Equal(1, GlobalData.StatsData.MatchesPlayedMultiplayer);

            Assert.Same(starter, OfferManager.Instance.GetNewActualOffer());
            Assert.Same(starter, OfferManager.Instance.GetActualOffer());

            GlobalData.ApplicationData.BoughtOffersList.Add("starter");
            Assert.Same(special, OfferManager.Instance.GetNewActualOffer());

            GlobalData.StatsData.MatchesPlayedMultiplayer = 3;
            Assert.Null(OfferManager.Instance.GetNewActualOffer());
        }
    }

    /// <summary>A first match and a second one surrendered; the second result window's Next opens the offer.</summary>
    private static void OpenOfferAfterTheSecondMatch()
    {
        StartOnMainScreen();
        Click("Main/Battle/StartMatch");
        Engine.RunFrames(60);
        SurrenderAndContinue();
        Assert.True(IsOpen(WindowID.SpecialOffer), LastLog());
    }

    private static string Text(string path)
    {
        return UiDriver.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    private static RewardPack Pack(string id, int matches)
    {
        RewardPack pack = ScriptableObject.CreateInstance<RewardPack>();
        pack.ID = id;
        pack.ShowAfterMatchesPlayed = matches;
        return pack;
    }

    /// <summary>A store that takes every payment, with a receipt the server's validation reads.</summary>
    private sealed class PayingStore : IStoreBackEnd
    {
        public ProductMetadata Describe(ProductDefinition definition)
        {
            return new DecliningStore().Describe(definition);
        }

        public StorePayment Pay(ProductDefinition definition)
        {
            string payload = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "json", "{\"productId\":\"" + definition.id + "\"}" },
                { "signature", "test" }
            });
            return StorePayment.Approved("GooglePlay", "T1", payload);
        }
    }
}

using System.Linq;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The chest slots on the main screen: a chest the server put in a slot is unlocked, skipped with
/// diamonds and claimed into the balances and cards; the Rewards screen sells chests for diamonds.
/// </summary>
[Collection("Engine")]
public class ChestTests
{
    [Fact]
    public void AChestInASlotIsUnlockedSkippedWithDiamondsAndClaimedIntoTheBalancesAndCards()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p => ReturningPlayer.Cloud(p, ChestFunctions.AddChestToPlayer, "ChestSlot", 0, "ChestType", "Wooden"));
            ChestSlotRecord chest = ChestFunctions.Slots(ReturningPlayer.Server).SlotRewards.Single();
            ChestContent card = chest.Cards.Single();
            int cardsBefore = CharacterCard.GetCachedCard(card.ID).Data.NumOfCardsOwned;

            UiDriver.Click("Slot1/Open");
            Engine.RunFrames(3);
            Assert.True(SurrenderedStart.IsOpen(WindowID.ChestSpeedup), SurrenderedStart.LastLog());
            UiDriver.Click("ChestSpeedup/OpenButton");
            Engine.RunFrames(3);
            ChestTimerRecord timer = ChestFunctions.Timers(ReturningPlayer.Server).Single();
            Assert.Equal(900, timer.Duration);

            // 900 s left cost one diamond a started 10 minutes: 2.
            Assert.Equal("2", UiDriver.Find("ChestSpeedup/SkipPrice/AmountText").GetComponent<TMPro.TextMeshProUGUI>().text);
            UiDriver.Click("ChestSpeedup/SkipButton");
            Engine.RunFrames(3);
            Assert.Equal(18, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.Equal(18, Accounts.Balance(ReturningPlayer.Server, "DM"));

            UiDriver.Click("Slot1/Claim");
            OpenClaimedChest();

            int coins = 500 + chest.Currs.Single(c => c.ID == "CN").Amount;
            Assert.Equal(coins, Currency.Instance.GetCurrency(CurrencyID.Coins));
            Assert.Equal(coins, Accounts.Balance(ReturningPlayer.Server, "CN"));
            Assert.Equal(cardsBefore + card.Amount, CharacterCard.GetCachedCard(card.ID).Data.NumOfCardsOwned);
            Assert.Empty(ChestFunctions.Slots(ReturningPlayer.Server).SlotRewards);
        }
    }

    [Fact]
    public void TheRewardsScreenSellsAChestForDiamondsIntoAFreeSlotReadyToClaimAndRefusesWithoutEnough()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start();
            UiDriver.Click("NavigationBar/Rewards");
            Engine.RunFrames(3);
            Assert.Equal("Rewards", Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID);

            UiDriver.Click("Wooden/OpenBtn");
            Engine.RunFrames(3);
            UiDriver.Click("ChestSpeedup/SkipButton");
            Engine.RunFrames(3);
            Assert.Equal(10, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.Equal(10, Accounts.Balance(ReturningPlayer.Server, "DM"));
            ChestSlotRecord bought = ChestFunctions.Slots(ReturningPlayer.Server).SlotRewards.Single();
            Assert.Equal(0, bought.SlotId);
            Assert.Equal(0, bought.Duration);
            UiDriver.Click("ChestSpeedup/GenerateButton");
            Engine.RunFrames(3);
            Assert.False(SurrenderedStart.IsOpen(WindowID.ChestSpeedup));

            // A chest dearer than the diamonds held sends the player to the shop and buys nothing.
            UiDriver.Click("Gold/OpenBtn");
            Engine.RunFrames(3);
            UiDriver.Click("ChestSpeedup/SkipButton");
            Engine.RunFrames(3);
            Assert.True(SurrenderedStart.IsOpen(WindowID.Shop));
            Assert.Equal(10, Accounts.Balance(ReturningPlayer.Server, "DM"));
            Assert.Single(ChestFunctions.Slots(ReturningPlayer.Server).SlotRewards);

            UiDriver.Click("NavigationBar/Play");
            Engine.RunFrames(3);
            Assert.True(UiDriver.Find("Slot1/Claim").activeInHierarchy);
        }
    }

    [Fact]
    public void SkippingAnUnlockCostsADiamondAStartedTenMinutesAndIsRefusedWithoutEnough()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p => ReturningPlayer.Cloud(p, ChestFunctions.AddChestToPlayer, "ChestSlot", 1, "ChestType", "Gold"));
            UiDriver.Click("Slot2/Open");
            Engine.RunFrames(3);
            // 28800 s: 48 diamonds, more than the 20 held.
            Assert.Equal("48", UiDriver.Find("ChestSpeedup/SkipPrice/AmountText").GetComponent<TMPro.TextMeshProUGUI>().text);
            UiDriver.Click("ChestSpeedup/OpenButton");
            Engine.RunFrames(3);
            UiDriver.Click("ChestSpeedup/SkipButton");
            Engine.RunFrames(3);

            Assert.True(SurrenderedStart.IsOpen(WindowID.Shop));
            Assert.Equal(20, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.Equal(20, Accounts.Balance(ReturningPlayer.Server, "DM"));
            Assert.Equal(28800, ChestFunctions.Timers(ReturningPlayer.Server).Single().Duration);
        }
    }
    [Fact]
    public void ARewardedVideoCutsAnUnlockingSlotChestByTheServersVideoTime()
    {
        using (new TestWorld())
        {
            // Past the tutorials (four multiplayer wins), the speed-up window offers the video.
            ReturningPlayer.Start(p =>
            {
                p.ReadOnlyData["Stats"] = new PlayFab.ClientModels.UserDataRecord { Value = "{\"MatchesPlayed\":4,\"MatchesWon\":4}" };
                ReturningPlayer.Cloud(p, ChestFunctions.AddChestToPlayer, "ChestSlot", 0, "ChestType", "Gold");
            });
            UiDriver.Click("Slot1/Open");
            Engine.RunFrames(3);
            UiDriver.Click("ChestSpeedup/OpenButton");
            Engine.RunFrames(3);
            // The button waits for the ad network to load a video.
            Assert.True(Engine.RunUntil(() => UiDriver.Find("ChestSpeedup/VideoButton") != null, 10f), SurrenderedStart.LastLog());

            UiDriver.Click("ChestSpeedup/VideoButton");
            Engine.RunFrames(3);
            // 28800 s less the server's 3600 (_appData.VART), on the server and in the window (less the
            // wall clock's second that may have passed since the unlock started).
            Assert.InRange(ChestFunctions.Timers(ReturningPlayer.Server).Single().Duration, 25199, 25200);
            Assert.Contains(UiDriver.Find("ChestSpeedup/TimerText").GetComponent<TMPro.TextMeshProUGUI>().text, new[] { "7h 00m", "6h 59m" });
        }
    }
    [Fact]
    public void AnUnlockingSlotsPreviewOpensTheChestWindowWithItsContentsBesideTheStarChestsCount()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p => ReturningPlayer.Cloud(p, ChestFunctions.AddChestToPlayer, "ChestSlot", 1, "ChestType", "Gold"));
            Assert.Equal("0", UiDriver.Find("Main/StarChest/Stars").GetComponent<TMPro.TextMeshProUGUI>().text);
            UiDriver.Click("Slot2/Open");
            Engine.RunFrames(3);
            UiDriver.Click("ChestSpeedup/OpenButton");
            Engine.RunFrames(3);
            UiDriver.Click("ChestSpeedup/CloseButton");
            Engine.RunFrames(3);
            Assert.False(SurrenderedStart.IsOpen(WindowID.ChestSpeedup));

            UiDriver.Click("Slot2/Preview");
            Engine.RunFrames(3);
            Assert.True(SurrenderedStart.IsOpen(WindowID.ChestSpeedup));
            Assert.Equal("200-300", UiDriver.Find("ChestSpeedup/BriefcaseContentsDisplay/CoinsText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("3-6", UiDriver.Find("ChestSpeedup/BriefcaseContentsDisplay/TotalCardsText").GetComponent<TMPro.TextMeshProUGUI>().text);
            // The live skip price of the running unlock (28800 s, less the moments passed).
            Assert.Equal("48", UiDriver.Find("ChestSpeedup/SkipPrice/AmountText").GetComponent<TMPro.TextMeshProUGUI>().text);
        }
    }

    [Fact]
    public void QuittingWithTheSpeedupWindowOpenThrowsNothing()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p => ReturningPlayer.Cloud(p, ChestFunctions.AddChestToPlayer, "ChestSlot", 0, "ChestType", "Wooden"));
            UiDriver.Click("Slot1/Open");
            Engine.RunFrames(3);
            Assert.True(SurrenderedStart.IsOpen(WindowID.ChestSpeedup));

            Engine.Quit();
            System.Exception thrown = EngineLog.LastException;
            // A new process starts with no singleton quitting (the later tests' start).
            foreach (System.Type type in typeof(Assets.Scripts.Playfab.Data.ChestManager).Assembly.GetTypes())
            {
                for (System.Type t = type; t != null && !t.ContainsGenericParameters; t = t.BaseType)
                {
                    t.GetField("_applicationIsQuitting", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)?.SetValue(null, false);
                }
            }
            Assert.Null(thrown);
        }
    }

    [Fact]
    public void TheVideoChestOpenedAfterASlotChestWithAHatGrantsItsOwnRewardsAndNotTheHat()
    {
        using (new TestWorld())
        {
            // Past the tutorials (four multiplayer wins); the server's slot chest also holds a hat.
            ReturningPlayer.Start(p =>
            {
                p.ReadOnlyData["Stats"] = new PlayFab.ClientModels.UserDataRecord { Value = "{\"MatchesPlayed\":4,\"MatchesWon\":4}" };
                ReturningPlayer.Cloud(p, ChestFunctions.AddChestToPlayer, "ChestSlot", 0, "ChestType", "Wooden", "Free", true);
                ChestSlotsRecord slots = ChestFunctions.Slots(p);
                slots.SlotRewards[0].Hats.Add(new ChestContent { ID = "HatBaseballCap1", Amount = 1 });
                Accounts.SetReadOnlyData(p, ChestFunctions.SlotsKey, PlainJson.Serialize(slots));
            });
            HatCard hat = HatCard.GetCachedCard(Assets.Scripts.Data.Character.HatID.HatBaseballCap1);
            int hatsBefore = hat.Data.NumOfCardsOwned;
            UiDriver.Click("Slot1/Claim");
            OpenClaimedChest();
            Assert.Equal(hatsBefore + 1, hat.Data.NumOfCardsOwned);

            // The video opens another chest of the kind, rolled on the device (coins and cards only).
            Assert.True(Engine.RunUntil(() => DorlaVia.Utils.Singleton<DorlaVia.Adverts.AAdsManager>.Instance.IsRewardedVideoReady, 10f), SurrenderedStart.LastLog());
            long coins = Currency.Instance.GetCurrency(CurrencyID.Coins);
            UiDriver.Click("ClaimChest/VideoRewardButton/VideoButton");
            OpenClaimedChest();
            Assert.True(Currency.Instance.GetCurrency(CurrencyID.Coins) > coins);
            Assert.Equal(hatsBefore + 1, hat.Data.NumOfCardsOwned);
        }
    }

    /// <summary>Taps the topmost claim window's chest until all is revealed and its close button is back.</summary>
    private static void OpenClaimedChest()
    {
        Engine.RunFrames(3);
        Assert.True(SurrenderedStart.IsOpen(WindowID.ClaimChest), SurrenderedStart.LastLog());
        UnityEngine.Transform window = UiDriver.FindAll("ClaimChest").Last().transform;
        Assert.True(Engine.RunUntil(() =>
        {
            var button = window.Find("ChestRewardsDisplay/ChestButton").GetComponent<Button>();
            if (button.interactable)
            {
                UiDriver.Tap(button.gameObject);
            }
            return window.Find("CloseButton").gameObject.activeSelf;
        }, 20f), SurrenderedStart.LastLog());
    }
}

using System.Linq;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Screens.AlbumScreen;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The album from the navigation bar: its tabs and card stacks, the highlighted card's details and
/// the upgrade of a card with duplicates and coins; the chest and album tutorials after the second win.
/// </summary>
[Collection("Engine")]
public class AlbumTests
{
    [Fact]
    public void TheAlbumShowsOwnedAndLockedCardsOfEachTabAndTheHighlightedCardsDetails()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start();
            UiDriver.Click("NavigationBar/Album");
            Engine.RunFrames(3);
            Assert.Equal("1/6", Text("CardStackPlayers/CardStats"));
            Assert.Equal("1", Text("CardStackPlayers/Barnetta/View/LevelNumText"));
            Assert.True(UiDriver.Find("CardStackPlayers/Giroud/View/LockGO").activeSelf);
            UiDriver.Click("CardStackPlayers/Barnetta/View/Button");
            Assert.Equal("FPFLPlayers/Barnetta", Text("Album/SelectedCard/Detail/NameText"));
            Assert.Equal("1", Text("Album/SelectedCard/Detail/LevelText"));

            UiDriver.Click("CardStackPlayers/Dzeko/View/Button");
            Assert.Equal("FPFLPlayers/Dzeko", Text("Album/SelectedCard/Detail/NameText"));
            Assert.Equal("0", Text("Album/SelectedCard/Detail/LevelText"));

            UiDriver.Click("Tabs/Hats");
            Assert.Equal(AlbumTab.Hat, Object().ActiveTab);
            Assert.False(UiDriver.Find("Album/CardStackPlayers") != null);
            Assert.Equal("0/2", Text("CardStackHats/CardStats"));
            UiDriver.Click("Tabs/Accessories");
            UiDriver.Click("GlassesSun1/View/Button");
            Assert.Equal("FPFLPlayers/GlassesSun1", Text("Album/SelectedCard/Detail/NameText"));
        }
    }

    [Fact]
    public void ACardWithEnoughDuplicatesAndCoinsIsUpgradedOnTheDeviceAndTheServer()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p => Accounts.GrantItem(p, "Barnetta", 4));
            CharacterCard card = CharacterCard.GetCachedCard("Barnetta");
            Assert.Equal(4, card.Data.NumOfCardsOwned);
            int price = CardUpgradeConstants.GetUpgradeCoinPrice(card, 2);
            UiDriver.Click("NavigationBar/Album");
            Engine.RunFrames(3);
            // The album opens on the selected character, its upgrade offered without a tap.
            Assert.True(UiDriver.Find("Album/Upgrade").GetComponent<Button>().interactable);
            Assert.Equal(price.ToString(), Text("Upgrade/Ready/Price/AmountText"));

            UiDriver.Click("Album/Upgrade");
            Engine.RunFrames(3);
            Assert.True(SurrenderedStart.IsOpen(WindowID.PlayerUpgraded), SurrenderedStart.LastLog());
            Assert.Equal(2, card.Data.Level);
            Assert.Equal(0, card.Data.NumOfCardsOwned);
            Assert.Equal(500 - price, Currency.Instance.GetCurrency(CurrencyID.Coins));
            Assert.Equal(500 - price, Accounts.Balance(ReturningPlayer.Server, "CN"));
            var item = Accounts.FindItem(ReturningPlayer.Server, "Barnetta");
            Assert.Equal("2", item.CustomData["lvl"]);
            // The card itself is one of its uses.
            Assert.Equal(1, item.RemainingUses);

            // The window's clip reveals level 2's gains, then counts the 4 cards spent down to 0.
            Assert.Equal("30", Text("PlayerUpgraded/Strength/TotalValueText"));
            Engine.RunSeconds(6f);
            Assert.Equal(new[] { "33", "32", "32" }, new[] { "Strength", "Speed", "Jump" }.Select(s => Text("PlayerUpgraded/" + s + "/TotalValueText")));
            Assert.Equal("+3", Text("PlayerUpgraded/Strength/AdditionText"));
            Assert.Equal("0", Text("PlayerUpgraded/CardCount"));
            UiDriver.Click("PlayerUpgraded/CloseButton");
            Assert.False(SurrenderedStart.IsOpen(WindowID.PlayerUpgraded));
        }
    }

    [Fact]
    public void AtTwoWinsTheChestTutorialThenTheAlbumTutorialLeadToALeagueMatchAndDoNotComeAgain()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p =>
            {
                p.ReadOnlyData["Stats"] = new PlayFab.ClientModels.UserDataRecord { Value = "{\"MatchesPlayed\":2,\"MatchesWon\":2}" };
                Accounts.GrantItem(p, "Barnetta", 4);
                ReturningPlayer.Cloud(p, ChestFunctions.AddChestToPlayer, "ChestSlot", 0, "ChestType", "Tutorial");
            });
            TapHole();
            Assert.True(SurrenderedStart.IsOpen(WindowID.ChestSpeedup), SurrenderedStart.LastLog());
            TapHole();
            UiDriver.Click("Slot1/Claim");
            Assert.True(Engine.RunUntil(() =>
            {
                GameObject chest = UiDriver.Find("ClaimChest/ChestRewardsDisplay/ChestButton");
                if (chest != null && chest.GetComponent<Button>().interactable)
                {
                    UiDriver.Click("ClaimChest/ChestRewardsDisplay/ChestButton");
                }
                return UiDriver.Find("ClaimChest/CloseButton") != null;
            }, 20f), SurrenderedStart.LastLog());
            UiDriver.Click("ClaimChest/CloseButton");

            TapHole();
            Assert.Equal("Album", Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID);
            TapHole();
            Assert.True(SurrenderedStart.IsOpen(WindowID.PlayerUpgraded), SurrenderedStart.LastLog());
            TapHole();
            Assert.False(SurrenderedStart.IsOpen(WindowID.PlayerUpgraded));
            TapHole();

            Assert.Equal("Level", Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID);
            Assert.Empty(Assets.Scripts.Core.Game.WindowMgr.OpenedWindows);
            Assert.Equal("2", Accounts.FindItem(ReturningPlayer.Server, "Barnetta").CustomData["lvl"]);
            ReturningPlayer.Restart();
            Engine.RunFrames(30);
            Assert.Empty(Assets.Scripts.Core.Game.WindowMgr.OpenedWindows);
        }
    }

    /// <summary>Waits for the tutorial's next step and taps its hole.</summary>
    private static void TapHole()
    {
        Assert.True(Engine.RunUntil(() => UiDriver.Find("TutorialMain/TutorialHole") != null, 10f), SurrenderedStart.LastLog());
        UiDriver.Click("TutorialMain/TutorialHole");
        Engine.RunFrames(30);
    }

    [Fact]
    public void SkippingTheUpgradeRevealEndsItSoonerAndTheContinueEventRestoresTheSpeed()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p => Accounts.GrantItem(p, "Barnetta", 4));
            UiDriver.Click("NavigationBar/Album");
            Engine.RunFrames(3);
            UiDriver.Click("CardStackPlayers/Barnetta/View/Button");
            UiDriver.Click("Album/Upgrade");
            Engine.RunFrames(3);
            var animator = UiDriver.Find("PlayerUpgraded/Upgrading").GetComponent<Animator>();
            UiDriver.Click("PlayerUpgraded/SkipButton");
            Assert.Equal(5f, animator.speed);

            // The 4.5 s clip plays in 0.9 s; without the skip only the strength would show by now.
            Engine.RunSeconds(1f);
            Assert.Equal("32", Text("PlayerUpgraded/Jump/TotalValueText"));
            Assert.Equal("0", Text("PlayerUpgraded/CardCount"));
            Assert.Equal(1f, animator.speed);
        }
    }

    [Fact]
    public void TheUpgradeIsRefusedWithTooFewDuplicatesAndWithTooFewCoinsSendsToTheShop()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p =>
            {
                Accounts.GrantItem(p, "Dzeko", 1);
                Accounts.GrantItem(p, "Reyes", 3);
                Accounts.SubtractCurrency(p, "CN", 500);
            });
            UiDriver.Click("NavigationBar/Album");
            Engine.RunFrames(3);
            UiDriver.Click("CardStackPlayers/Barnetta/View/Button");
            // Barnetta holds 0 of the 4 cards level 2 needs, Dzeko 1 of the 2 an unlock needs.
            Assert.False(UiDriver.Find("Album/Upgrade").GetComponent<Button>().interactable);
            Assert.True(UiDriver.Find("Upgrade/NeedMoreCards").activeSelf);
            UiDriver.Click("CardStackPlayers/Dzeko/View/Button");
            Assert.False(UiDriver.Find("Album/Upgrade").GetComponent<Button>().interactable);

            // Reyes has its 2 cards (3 uses: one is the card itself) but the unlock's coins are missing.
            UiDriver.Click("CardStackPlayers/Reyes/View/Button");
            Assert.True(UiDriver.Find("Album/Upgrade").GetComponent<Button>().interactable);
            UiDriver.Click("Album/Upgrade");
            Engine.RunFrames(3);
            Assert.True(SurrenderedStart.IsOpen(WindowID.Shop));
            Assert.Equal(0, CharacterCard.GetCachedCard("Reyes").Data.Level);
            Assert.Equal(3, Accounts.FindItem(ReturningPlayer.Server, "Reyes").RemainingUses);
        }
    }

    [Fact]
    public void AnotherOwnedCharacterAndAccessoryAreSelectedAndKeptAfterARestart()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p =>
            {
                Accounts.GrantItem(p, "Dzeko", 1);
                Accounts.GrantItem(p, "GlassesSun1", 1);
            });
            UiDriver.Click("NavigationBar/Album");
            Engine.RunFrames(3);
            UiDriver.Click("CardStackPlayers/Reyes/View/Button");
            Assert.False(UiDriver.Find("Album/Select").GetComponent<Button>().interactable);
            Assert.True(UiDriver.Find("Select/NotOwned").activeSelf);
            UiDriver.Click("CardStackPlayers/Dzeko/View/Button");
            UiDriver.Click("Album/Select");
            UiDriver.Click("Tabs/Accessories");
            UiDriver.Click("GlassesSun1/View/Button");
            UiDriver.Click("Album/Select");
            Engine.RunFrames(3);
            Assert.True(UiDriver.Find("Select/Selected").activeSelf);
            Assert.Contains("\"CardID\":\"Dzeko\"", ReturningPlayer.Server.ReadOnlyData["Character"].Value);
            Assert.Contains("\"AccessoryID\":\"GlassesSun1\"", ReturningPlayer.Server.ReadOnlyData["Character"].Value);

            ReturningPlayer.Restart();
            var selected = Assets.Scripts.Data.GlobalData.CampaignGlobalData.SelectedCharacter;
            Assert.Equal(Assets.Scripts.Objects.LeveledCards.Presets.CharacterCardID.Dzeko, selected.CardID);
            Assert.Equal(Assets.Scripts.Data.Character.AccessoryID.GlassesSun1, selected.AccessoryID);
            UiDriver.Click("NavigationBar/Album");
            Engine.RunFrames(3);
            Assert.Equal("FPFLPlayers/Dzeko", Text("Album/SelectedCard/Detail/NameText"));
            Assert.True(UiDriver.Find("Select/Selected").activeSelf);
        }
    }

    [Fact]
    public void DuplicatesAreTradedForACardOneRarityHigherAndTradingIsRefusedWhereTheCodeRefuses()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p =>
            {
                // Level 5 (500 XP) opens trading; Barnetta holds 10 duplicates, a common trade's 10.
                p.ReadOnlyData["Stats"].Value = "{\"MatchesPlayed\":1,\"MatchesWon\":1,\"XP\":500}";
                Accounts.GrantItem(p, "Barnetta", 10);
                Accounts.GrantItem(p, "Dzeko", 5, new System.Collections.Generic.Dictionary<string, string> { { "lvl", "1" } });
            });
            UiDriver.Click("NavigationBar/Album");
            Engine.RunFrames(3);
            // Dzeko's 4 duplicates are too few.
            UiDriver.Click("CardStackPlayers/Dzeko/View/Button");
            Assert.False(UiDriver.Find("Album/Trade").GetComponent<Button>().interactable);
            Assert.Equal("4/10", Text("Trade/NotEnoughCards/Count"));
            // A card not yet unlocked (Reyes, level 0) cannot be traded.
            UiDriver.Click("CardStackPlayers/Reyes/View/Button");
            Assert.True(UiDriver.Find("Trade/Locked").activeSelf);

            UiDriver.Click("CardStackPlayers/Barnetta/View/Button");
            UiDriver.Click("Album/Trade");
            Engine.RunFrames(3);
            Assert.True(SurrenderedStart.IsOpen("Trade"), SurrenderedStart.LastLog());
            Assert.Equal("10/10", Text("Trade/CardsText"));
            Assert.False(UiDriver.Find("Trade/Trade10Button").GetComponent<Button>().interactable);
            var owned = Assets.Scripts.Objects.LeveledCards.Characters.CharacterCardDefinition.Definitions
                .ToDictionary(d => d.ID.ToString(), d => CharacterCard.GetCachedCard(d.ID).Data.NumOfCardsOwned);
            UiDriver.Click("Trade/TradeButton");
            Engine.RunFrames(5);

            Assert.Equal(0, CharacterCard.GetCachedCard("Barnetta").Data.NumOfCardsOwned);
            Assert.Equal(1, Accounts.FindItem(ReturningPlayer.Server, "Barnetta").RemainingUses);
            Assert.Equal(400, Currency.Instance.GetCurrency(CurrencyID.Coins));
            Assert.Equal(400, Accounts.Balance(ReturningPlayer.Server, "CN"));
            var won = Assets.Scripts.Objects.LeveledCards.Characters.CharacterCardDefinition.Definitions
                .Single(d => d.ID.ToString() != "Barnetta" && CharacterCard.GetCachedCard(d.ID).Data.NumOfCardsOwned != owned[d.ID.ToString()]);
            Assert.True(won.Rarity > Assets.Scripts.Objects.LeveledCards.Presets.RarityTag.Common);
            Assert.NotNull(UiDriver.Find("Trade/ClaimedCardParent"));
            Assert.False(UiDriver.Find("Trade/TradeButton").GetComponent<Button>().interactable);
            // The card won for the first time: one card on the device, the card and its one card on the server, after a restart too.
            Assert.Equal(1, CharacterCard.GetCachedCard(won.ID).Data.NumOfCardsOwned);
            Assert.Equal(2, Accounts.FindItem(ReturningPlayer.Server, won.ID.ToString()).RemainingUses);
            ReturningPlayer.Restart();
            Assert.Equal(1, CharacterCard.GetCachedCard(won.ID).Data.NumOfCardsOwned);
        }
    }

    [Fact]
    public void UpgradeAndTradeCostsAndLimitsComeFromTheServersCardRarityStats()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start();
            // CardStatsGen.LCP: the cards a level needs, the last entry for every level past the table.
            Assert.Equal(2, CardUpgradeConstants.GetNeededCardsForLevelUpgrade(1));
            Assert.Equal(4, CardUpgradeConstants.GetNeededCardsForLevelUpgrade(2));
            Assert.Equal(1000, CardUpgradeConstants.GetNeededCardsForLevelUpgrade(30));
            // Common CCI: coins by the level reached; ML: the highest level.
            CharacterCard card = CharacterCard.GetCachedCard("Barnetta");
            Assert.Equal(20, CardUpgradeConstants.GetUpgradeCoinPrice(card, 2));
            Assert.Equal(10, CardUpgradeConstants.GetMaxLevel(Assets.Scripts.Objects.LeveledCards.Presets.RarityTag.Common));
            card.Data.Level = 10;
            Assert.False(CardUpgradeConstants.IsUpgradable(card));
            // Trades: TradeCardCost duplicates and TradeCoinCost coins by rarity.
            Assert.Equal(10, CardUpgradeConstants.GetTradeCardPrice(Assets.Scripts.Objects.LeveledCards.Presets.RarityTag.Common));
            Assert.Equal(5, CardUpgradeConstants.GetTradeCardPrice(Assets.Scripts.Objects.LeveledCards.Presets.RarityTag.Rare));
            Assert.Equal(100, CardUpgradeConstants.GetTradePrice(Assets.Scripts.Objects.LeveledCards.Presets.RarityTag.Common));
        }
    }

    private static AlbumScreenController Object()
    {
        return UnityEngine.Object.FindObjectOfType<AlbumScreenController>();
    }

    private static string Text(string path)
    {
        return UiDriver.Find(path).GetComponent<TextMeshProUGUI>().text;
    }
    [Fact]
    public void TheNavigationBarsAlbumBadgeCountsTheCardsReadyToUnlockOrUpgrade()
    {
        using (new TestWorld())
        {
            ReturningPlayer.Start(p => Accounts.GrantItem(p, "Reyes", 3));
            // The badge counts on the first screen change it hears of.
            UiDriver.Click("NavigationBar/Album");
            Engine.RunFrames(3);
            UnityEngine.Transform badge = UiDriver.Find("NavigationBar/Album").transform.Find("Badge");
            Assert.True(badge.gameObject.activeSelf, SurrenderedStart.LastLog());
            // Reyes: its 2 cards for the unlock are in.
            Assert.Equal("1", badge.Find("Number").GetComponent<TMPro.TextMeshProUGUI>().text);
        }
    }
}

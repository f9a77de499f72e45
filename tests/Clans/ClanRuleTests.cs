using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Clan;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using PlayFab.Json;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;
using static ClanDevices;

/// <summary>
/// The rules the clan jobs rest on: the create window's refusals and the server's error codes, the
/// donation limits, and the chat kept to its last lines.
/// </summary>
[Collection("Engine")]
public class ClanRuleTests
{
    [Fact]
    public void CreatingIsRefusedWithoutANameWithoutTheFeeAndWithATakenName()
    {
        using (var devices = new ClanDevices())
        {
            devices.Start("a");
            Click("Clans/Join/CreateClan", 1f);
            Click("CreateClan/CreateButton", 1f);
            Assert.Equal("Clan/EmptyName", Text("CreateClan/Error"));
            UiDriver.Type("CreateClan/ClanName", "Lions");
            Click("CreateClan/CreateButton");

            // The name is taken (103): the window says so and the fee stays with the player.
            string second = devices.Start("b");
            Click("Clans/Join/CreateClan", 1f);
            UiDriver.Type("CreateClan/ClanName", "lions");
            Click("CreateClan/CreateButton");
            Assert.Equal("Clan/NameTaken", Text("CreateClan/Error"));
            Assert.False(ClanPlayFab.Instance.Clan.IsInClan);
            Assert.Equal(500, Accounts.Balance(PlayFabServer.State.Players[second], "CN"));

            // Short of the fee, the shop opens and nothing is asked of the server.
            Accounts.SubtractCurrency(PlayFabServer.State.Players[second], "CN", 100);
            PlayFabServer.Save();
            devices.Start("b");
            Click("Clans/Join/CreateClan", 1f);
            UiDriver.Type("CreateClan/ClanName", "Tigers");
            Click("CreateClan/CreateButton");
            Assert.Contains(Game.WindowMgr.OpenedWindows, w => w.WindowDefinition.ID == WindowID.Shop);
            Assert.Equal(400, Accounts.Balance(PlayFabServer.State.Players[second], "CN"));
            Assert.Single(PlayFabServer.State.Groups);
        }
    }

    [Fact]
    public void ADonationPastThePeriodAllowanceIsRefusedAndNoCardLeaves()
    {
        using (var devices = new ClanDevices())
        {
            string leader = devices.Start("a");
            Click("Clans/Join/CreateClan", 1f);
            UiDriver.Type("CreateClan/ClanName", "Lions");
            Click("CreateClan/CreateButton");
            devices.Start("b");
            Click("Clans/Join/JoinClan");
            Click("LeaderboardEntry(Clone)/EntryButton");
            Click("OtherClan/ButtonJoin");
            Click("Clans/Clan/ButtonDonations", 6f);
            Click("ClanCardDonations/RequestCards", 1f);
            Click("ClanCardsRequest/CommonArea/Card/View/Button", 0f);
            Click("ClanCardsRequest/Request");

            // The leader has given the period's allowance (10 units at clan level 0) already.
            PlayerRecord giver = PlayFabServer.State.Players[leader];
            giver.Inventory.First(i => i.ItemId == "Barnetta").RemainingUses = 4;
            giver.ReadOnlyData["PeriodData"] = new UserDataRecord { Value = "{\"Clan\":{\"Donated\":10}}" };
            PlayFabServer.Save();
            devices.Start("a");
            Click("Clans/Clan/ButtonDonations", 8f);
            Click("DonationEntry(Clone)/Donate");

            Assert.Equal("Clan/DonationLimit", Text("ClanCardDonations/ShowError/Log"));
            Assert.Equal("0/10", Text("DonationEntry(Clone)/CardCounter"));
            Assert.Equal(4, giver.Inventory.First(i => i.ItemId == "Barnetta").RemainingUses);
        }
    }

    [Fact]
    public void RequestsAreLimitedByRarityAtTheClanLevel()
    {
        var definition = new ClanDefinitionAndData { Request = new[] { new[] { 10, 5, 0, 0 }, new[] { 20, 10, 2, 0 } } };

        // Common and rare at level 0; epic too at level 1; a level past the table reads its last row.
        Assert.Equal(3, definition.GetRequestRarityFilterFlagsAtClanLevel(0));
        Assert.Equal(7, definition.GetRequestRarityFilterFlagsAtClanLevel(1));
        Assert.Equal(7, definition.GetRequestRarityFilterFlagsAtClanLevel(5));
    }

    [Fact]
    public void TheChatKeepsItsLastTwentyLines()
    {
        string file = string.Empty;
        for (int i = 1; i <= 22; i++)
        {
            file = ClanChatWindowController.AddLineToChatFile(file, "p/:/line " + i);
        }

        JsonArray lines = JsonWrapper.DeserializeObject<JsonArray>(file);
        Assert.Equal(20, lines.Count);
        Assert.Equal("p/:/line 3", lines[0]);
        Assert.Equal("p/:/line 22", lines[19]);
    }
}

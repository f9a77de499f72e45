using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Clan;
using DorlaVia.Server.Playfab;
using PlayFab.Json;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;
using static ClanDevices;

/// <summary>
/// The clan jobs as players reach them: from the Clans screen through the clan windows and the
/// stand-in server's clan functions, with a second device for the clan mate.
/// </summary>
[Collection("Engine")]
public class ClanTests
{
    /// <summary>The leader of a new clan: the create window with a name, private entry and the first trophy step.</summary>
    private static string Found(string name, bool isPrivate = false)
    {
        Click("Clans/Join/CreateClan", 1f);
        UiDriver.Type("CreateClan/ClanName", name);
        if (isPrivate)
        {
            UiDriver.Click("ClanTypePicker/ButtonPrev");
        }
        Click("CreateClan/CreateButton");
        Assert.True(ClanPlayFab.Instance.Clan.IsInClan, "no clan was made");
        return ClanPlayFab.Instance.Clan.ClanID;
    }

    [Fact]
    public void CreatingAClanPaysTheFeeAndKeepsTheBadgeAndSettings()
    {
        using (var devices = new ClanDevices())
        {
            string leader = devices.Start("a");
            Click("Clans/Join/CreateClan", 1f);
            UiDriver.Type("CreateClan/ClanName", "Lions");
            UiDriver.Click("ClanTypePicker/ButtonPrev");
            UiDriver.Click("TrophiesRequiredPicker/ButtonNext");
            UiDriver.Click("Button0/ButtonPrev");
            int badge = UiDriver.Find("CreateClan/Badge").GetComponent<BadgeShow>().GetHash();
            Click("CreateClan/CreateButton");

            string clanId = ClanPlayFab.Instance.Clan.ClanID;
            var settings = ClanSettings(clanId);
            Assert.Equal("Lions", (string) settings["ClanName"]);
            Assert.True((bool) settings["Private"]);
            Assert.Equal(200, (int) settings["CrownLimit"]);
            Assert.Equal(badge, (int) settings["ClanFlag"]);
            Assert.Equal(leader, (string) settings["Owner"]);
            Assert.Equal(0, Accounts.Balance(PlayFabServer.State.Players[leader], "CN"));
            Assert.Equal("Lions", Text("Clans/Clan/TextClanName"));
            Assert.Equal("1/30", Text("Clans/Clan/TextMemberNumbers"));
            Assert.Null(UiDriver.Find("CreateClan"));
        }
    }

    [Fact]
    public void APlayerFindsAPrivateClanByNameAndItsLeaderAcceptsTheRequest()
    {
        using (var devices = new ClanDevices())
        {
            devices.Start("a");
            string clanId = Found("Lions", true);

            string mate = devices.Start("b");
            Click("Clans/Join/JoinClan");
            Assert.Null(UiDriver.Find("ClanLeaderboard/Clans/LeaderboardEntry(Clone)"));
            UiDriver.Type("ClanLeaderboard/ClanSearchText", "lio");
            Click("ClanLeaderboard/Search");
            Assert.Equal("Lions", Text("LeaderboardEntry(Clone)/TextClanName"));
            Click("LeaderboardEntry(Clone)/EntryButton");
            Click("OtherClan/ButtonRequestToJoin");
            Assert.NotNull(UiDriver.Find("OtherClan/WaitingResponds"));

            devices.Start("a");
            Assert.Equal("1", Text("Clans/Clan/Applications"));
            Click("Clans/Clan/ButtonInviteRequests");
            Assert.Equal(PlayFabServer.State.Players[mate].DisplayName, Text("RequestEntry(Clone)/TextPlayerName"));
            Click("RequestEntry(Clone)/Accept");
            Click("ClanMemberRequest/Close");

            Assert.Equal("2/30", Text("Clans/Clan/TextMemberNumbers"));
            Assert.True(EntityService.IsMember(PlayFabServer.State.Groups[clanId], PlayFabServer.State.Players[mate].EntityId));
        }
    }

    [Fact]
    public void MembersJoinAPublicClanTheLeaderKicksOneAnotherLeavesAndTheLeaderDeletesIt()
    {
        using (var devices = new ClanDevices())
        {
            devices.Start("a");
            string clanId = Found("Lions");
            string mate = devices.Start("b");
            Click("Clans/Join/JoinClan");
            Click("LeaderboardEntry(Clone)/EntryButton");
            Click("OtherClan/ButtonJoin");
            Assert.Equal("2/30", Text("Clans/Clan/TextMemberNumbers"));

            // The leader sees both members and removes the mate.
            devices.Start("a");
            Click("Clans/Clan/ButtonInfo", 4f);
            Assert.Equal(2, UiDriver.FindAll("ClanInfo/Members/MemberEntry(Clone)").Count);
            Assert.Equal("Clan/Leader", Text("ClanInfo/Members/MemberEntry(Clone)/TextMemberRank"));
            Assert.Single(UiDriver.FindAll("TextMemberRank"));
            Click("RemoveBtn", 4f);
            Assert.Single(UiDriver.FindAll("ClanInfo/Members/MemberEntry(Clone)"));
            Assert.False(EntityService.IsMember(PlayFabServer.State.Groups[clanId], PlayFabServer.State.Players[mate].EntityId));

            // The mate joins again and leaves.
            devices.Start("b");
            Click("Clans/Join/JoinClan");
            Click("LeaderboardEntry(Clone)/EntryButton");
            Click("OtherClan/ButtonJoin");
            Click("Clans/Clan/ButtonInfo", 4f);
            Click("ClanInfo/ButtonLeave", 1f);
            Click("Confirmation/YesButton", 4f);
            Assert.NotNull(UiDriver.Find("Clans/Join"));
            Assert.False(ClanPlayFab.Instance.Clan.IsInClan);

            // The leader deletes the clan.
            devices.Start("a");
            Click("Clans/Clan/ButtonInfo", 4f);
            Click("ClanInfo/ButtonDelete", 1f);
            Click("Confirmation/YesButton", 4f);
            Assert.NotNull(UiDriver.Find("Clans/Join"));
            Assert.False(PlayFabServer.State.Groups.ContainsKey(clanId));
        }
    }

    [Fact]
    public void TheLeaderChangesTheClanSettingsAndARefusedChangeCanBeSentAgain()
    {
        using (var devices = new ClanDevices())
        {
            string leader = devices.Start("a");
            string clanId = Found("Lions");
            Click("Clans/Clan/ButtonInfo", 4f);
            Click("ClanInfo/ButtonSettings", 1f);
            UiDriver.Click("TrophiesRequiredPicker/ButtonNext");

            // The server refuses a player who no longer leads the clan; the window stays usable.
            var settings = (JsonObject) PlayFabServer.State.Entities["group/" + clanId].Objects["Settings"];
            settings["Owner"] = "someone else";
            Click("CreateClan/ChangeButton");
            Assert.True(UiDriver.Find("CreateClan/ChangeButton").GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.True(UiDriver.Find("CreateClan/CloseButton").GetComponent<UnityEngine.UI.Button>().interactable);

            settings["Owner"] = leader;
            Click("CreateClan/ChangeButton");
            Assert.Null(UiDriver.Find("CreateClan"));
            Assert.Equal(200, (int) ClanSettings(clanId)["CrownLimit"]);
        }
    }

    [Fact]
    public void ChatMessagesAreKeptAndShownWhenTheChatIsReopened()
    {
        using (var devices = new ClanDevices())
        {
            devices.Start("a");
            Found("Lions");
            Click("Clans/Clan/ButtonChat");
            UiDriver.Type("ClanChat/Input", "Hello lions");
            Click("ClanChat/ButtonSend", 5f);
            Click("ClanChat/ButtonClose", 1f);

            devices.Start("a");
            Click("Clans/Clan/ButtonChat");
            Assert.Equal("Hello lions", Text("ClanChat/Messages/ChatEntry(Clone)/Text"));
            Assert.Equal(PlayfabManager.Instance.Player != null ? PlayFabServer.State.Players[PlayfabManager.Instance.PlayfabId].DisplayName : null,
                Text("ClanChat/Messages/ChatEntry(Clone)/TextPlayerName"));
        }
    }

    [Fact]
    public void AMemberRequestsACardAClanMateDonatesItAndTheMemberClaimsIt()
    {
        using (var devices = new ClanDevices())
        {
            string leader = devices.Start("a");
            Found("Lions");
            string mate = devices.Start("b");
            Click("Clans/Join/JoinClan");
            Click("LeaderboardEntry(Clone)/EntryButton");
            Click("OtherClan/ButtonJoin");
            Click("Clans/Clan/ButtonDonations", 6f);
            Click("ClanCardDonations/RequestCards", 1f);
            Click("ClanCardsRequest/CommonArea/Card/View/Button", 0f);
            Click("ClanCardsRequest/Request");

            // The leader has three copies of the card to spare (as from chests).
            PlayFabServer.State.Players[leader].Inventory.First(i => i.ItemId == "Barnetta").RemainingUses = 4;
            PlayFabServer.Save();
            devices.Start("a");
            Click("Clans/Clan/ButtonDonations", 8f);
            Assert.Equal("0/10", Text("DonationEntry(Clone)/CardCounter"));
            Click("DonationEntry(Clone)/Donate");
            Assert.Equal("1/10", Text("DonationEntry(Clone)/CardCounter"));
            Assert.Equal(5, Accounts.Balance(PlayFabServer.State.Players[leader], "CN"));

            devices.Start("b");
            Assert.Equal("+1x", Text("ClanClaimDonatedCards/CardDisplay/View/RewardedCardCount"));
            Click("ClanClaimDonatedCards/ClaimButton", 1f);
            Assert.Equal(2, PlayFabServer.State.Players[mate].Inventory.First(i => i.ItemId == "Barnetta").RemainingUses);
        }
    }

    [Fact]
    public void TheClanLeaderboardIsSortedByCrownsWhichALeagueMatchAdds()
    {
        using (var devices = new ClanDevices())
        {
            devices.Start("a");
            Found("Lions");
            devices.Start("b");
            Found("Tigers");

            // A league match's result: the player gained 40 points, so the player's clan does too.
            MultiplayerData.CurrentOpponent = new Assets.Scripts.Playfab.Data.OpponentData();
            var result = new JsonObject { { "MPPoints", 40 }, { "Won", true }, { "OrigOwnPts", 0 }, { "WinnerP", 40 } };
            PlayfabManager.Instance.SignalOnMatchResultReturn.Dispatch(result);
            Engine.RunSeconds(1f);

            Click("Clans/Clan/ButtonLeaderboard", 4f);
            var rows = UiDriver.FindAll("ClanLeaderboard/Clans/LeaderboardEntry(Clone)");
            Assert.Equal(2, rows.Count);
            Assert.Equal("Tigers", rows[0].GetComponent<ClanLeaderboardEntryDisplay>().TextClanName.text);
            Assert.Equal("40", rows[0].GetComponent<ClanLeaderboardEntryDisplay>().TextCrownsNumber.text);
            Assert.Equal("Lions", rows[1].GetComponent<ClanLeaderboardEntryDisplay>().TextClanName.text);
        }
    }

    [Fact]
    public void AWonLeagueMatchRaisesTheWinnersClanAndLowersTheBeatenOpponentsClanByTheCrownsALoserLoses()
    {
        using (var devices = new ClanDevices())
        {
            string winner = devices.Start("a");
            Found("Lions");
            string loser = devices.Start("b");
            Found("Tigers");
            Statistics.Set(PlayFabServer.State.Players[winner], "MPPoints", 100);
            Statistics.Set(PlayFabServer.State.Players[loser], "MPPoints", 110);
            Statistics.Set(PlayFabServer.State.Players[loser], ClanFunctions.PointsStatistic, 50);
            PlayFabServer.Save();

            // The winner's next start is given the other player as the league opponent, whom the league match's
            // start takes and whose defeat the match's end sends.
            devices.Start("a");
            MultiplayerData.UseNextOpponent();
            Assert.Equal(loser, MultiplayerData.CurrentOpponent.PlayfabID);
            PlayfabManager.Instance.OnMultiplayerMatchCompleted(1, 0, true, false);
            Engine.RunSeconds(1f);

            Assert.Equal(110, PlayfabManager.Instance.LastMatchResults.OrigOppPts);
            Assert.Equal(30, Statistics.Value(PlayFabServer.State.Players[winner], ClanFunctions.PointsStatistic));
            Assert.Equal(30, Statistics.Value(PlayFabServer.State.Players[loser], ClanFunctions.PointsStatistic));
        }
    }
}

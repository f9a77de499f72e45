using static SurrenderedStart;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Core;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Leagues;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;
using static ServerPlayers;

/// <summary>The rules the competition rests on: the boards' ranking and the leagues' limits.</summary>
[Collection("Engine")]
public class CompetitionRulesTests
{
    [Fact]
    public void TheGlobalBoardRanksEveryoneByCrownsAndTheCountryBoardOnlyTheOwnCountrysPlayersAmongThemselves()
    {
        using (new TestWorld())
        {
            ThisDevice("Keeper", 1, 30);
            Other("Rival", 90, "DE");
            Other("Neighbour", 60, "US");
            StartAtMainScreen();

            Leaderboards boards = Leaderboards.Instance;
            boards.Global.UpdateFromServer();
            boards.Country.UpdateFromServer();
            Assert.True(Engine.RunUntil(() => !boards.Global.IsLoading && !boards.Country.IsLoading, 5f), LastLog());

            Assert.Equal(new[] { "0 Rival 90", "1 Neighbour 60", "2 Keeper 30" }, boards.Global.Entries.Select(e => e.Position + " " + e.DisplayName + " " + e.StatValue).ToArray());
            Assert.Equal(new[] { "0 Neighbour", "1 Keeper" }, boards.Country.Entries.Select(e => e.Position + " " + e.DisplayName).ToArray());
            Assert.Equal(1, boards.Country.OwnEntry.Position);
            Assert.Equal(2, boards.Global.OwnEntry.Position);
        }
    }

    [Fact]
    public void ALeagueStartsAtItsFirstMatchsCrownsAndIsEnteredOnlyOnceItsBossIsBeaten()
    {
        using (new TestWorld())
        {
            ThisDevice("Keeper", 4, 130);
            StartAtMainScreen();

            Assert.Equal("League 1", LeagueProgressDisplay.GetLeagueByCrowns(99).SeasonName);
            Assert.Equal("League 2", LeagueProgressDisplay.GetLeagueByCrowns(100).SeasonName);
            Assert.Equal("League 5", LeagueProgressDisplay.GetLeagueByCrowns(5000).SeasonName);

            // Past League 2's limit with its boss not beaten: no promotion, the boss fight is offered.
            Engine.RunSeconds(5f);
            Assert.False(Game.WindowMgr.OpenedWindows.Any(w => w.WindowDefinition.ID == WindowID.NewLeague));
            Assert.Equal("League 1", Text("LeagueProgress/Title"));
            Assert.NotNull(UiDriver.Find("Battle/BossFight"));
        }
    }
}

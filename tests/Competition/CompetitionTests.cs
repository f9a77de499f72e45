using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Windows.Leaderboard;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using UnityEngine;
using Xunit;
using static ServerPlayers;

/// <summary>
/// The competition as a returning player reaches it from the main screen: the leaderboard, the leagues, the
/// boss fight, the daily quests, the profiles, the name and the level-up.
/// </summary>
[Collection("Engine")]
public class CompetitionTests
{
    [Fact]
    public void TheLeaderboardRanksThePlayersWithTheOwnRowAndARowOpensThatPlayersProfile()
    {
        using (new TestWorld())
        {
            ThisDevice("Keeper", 1, 30);
            Other("Rival", 60, "DE");
            StartAtMainScreen();

            UiDriver.Click("Main/Leaderboard");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.Leaderboard) && UiDriver.FindAll("LeaderboardEntry(Clone)").Count == 2, 5f), LastLog());
            List<GameObject> rows = UiDriver.FindAll("LeaderboardEntry(Clone)");
            Assert.Equal(new[] { "1 Rival 60", "2 Keeper 30" }, rows.Select(Row).ToArray());
            var display = Object.FindObjectOfType<LeaderboardDisplayController>();
            Assert.Equal(display.PlayerRowColor, rows[1].GetComponent<UnityEngine.UI.Image>().color);

            UiDriver.Tap(rows[0]);
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.PlayerProfile) && Text("PlayerProfile/Player/Name") == "Rival", 5f), LastLog());
            Assert.Equal("60", Text("PlayerProfile/Stats/Crowns"));
        }
    }

    private static string Row(GameObject row)
    {
        return string.Join(" ", new[] { "Position", "Name", "Crowns" }.Select(child => row.transform.Find(child).GetComponent<TMPro.TextMeshProUGUI>().text));
    }
}

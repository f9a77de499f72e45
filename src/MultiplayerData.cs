/*
 * Serializable data holders for the multiplayer mode: a match's point values and outcome, an
 * opponent's profile with one character, and a card entry by level, ability and name. Only
 * OpponentTeamData has logic, which turns its character into a card setup list.
 */
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Windows;
using I2.Loc;
using DorlaVia.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using PlayFab.ClientModels;
using Assets.Scripts.Playfab;
using PlayFab.Json;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.CloudScriptModels;

/// <summary>
/// The only constructor sets all six values together, so there is no parameterless way to build
/// one.
/// </summary>
[Serializable]
public class MatchResults
{
    public int OrigOwnPts = 0;
    public int OrigOppPts = 0;
    public int PtsDiff = 0;

    public int WinnerP = 0;
    public int LoserP = 0;

    public bool Won = false;

    public MatchResults(int origOwnPts, int origOppPts, int ptsDiff, bool won, int winnerP, int loserP)
    {
        this.OrigOwnPts = origOwnPts;
        this.OrigOppPts = origOppPts;
        this.PtsDiff = ptsDiff;
        this.Won = won;
        this.WinnerP = winnerP;
        this.LoserP = loserP;
    }
}

[Serializable]
public class OpponentTeamData
{
    public string PlayFabId;
    public string Name;

    public CharacterSettingsWithLvls Character;
    public int MPPoints;
    public string Country;
    public int XP;

    public OpponentTeamData()
    {
    }

    /// <summary>
    /// The list always has exactly one entry, the opponent's Character wrapped in a LevelCardSetup,
    /// and ToList returns a new copy of it.
    /// </summary>
    public List<LevelCardSetup> ToCardSetups()
    {
        var li = new List<LevelCardSetup>();
        var curCharSetup = new LevelCardSetup() { CharacterSettings = this.Character };
        li.Add (curCharSetup);
        return li.ToList();
    }
}

[Serializable]
public class CardLoadData
{
    public int lvl;
    public int ability;
    public string name;

    public CardLoadData()
    {
    }
}

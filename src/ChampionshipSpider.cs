using System;
using Assets.Scripts.Screens.ChampionshipScreen;
using UnityEngine;

/// <summary>
/// Bracket of 8 players that builds the quarterfinal, semifinal and final matchups.
/// </summary>
public class ChampionshipSpider : MonoBehaviour
{
    private ChampionshipPlayer[] _players;
    public ChampionshipPlayer[] Players
    {
        get { return _players; }
        set
        {
            SetPlayers(value);
        }
    }

    private void SetPlayers(ChampionshipPlayer[] players)
    {
        // With 8 players the rounds halve to 4, then 2, then 1 matchups.
        if (players.Length != 8)
        {
            // A null array throws a NullReferenceException here before this check can run.
            throw new ArgumentException("8 players required");
        }
        _players = players;
        Quarterfinals = GetNextRound(players);
        Semifinals = GetNextRound(Quarterfinals);
        Finals = GetNextRound(Semifinals);
    }

    private IChampionshipMatchup[] GetNextRound(IChampionshipMatchup[] prevRound)
    {
        ChampionshipMatchup[] result = new ChampionshipMatchup[prevRound.Length / 2];
        for (int i = 0; i < prevRound.Length / 2; ++i)
        {
            // Adjacent entries are paired, so slots 0 and 1 meet, then 2 and 3, and so on. An odd
            // last entry is dropped.
            result[i] = new ChampionshipMatchup(prevRound[2 * i], prevRound[2 * i + 1]);
        }

        return result;
    }
    
    public IChampionshipMatchup[] Quarterfinals;

    public IChampionshipMatchup[] Semifinals;
    
    public IChampionshipMatchup[] Finals;
}

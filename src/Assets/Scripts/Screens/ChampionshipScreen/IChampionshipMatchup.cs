using UnityEngine;

namespace Assets.Scripts.Screens.ChampionshipScreen
{
    /// <summary>
    /// Implemented by both players and matchups, so a bracket side can be either one.
    /// </summary>
    public interface IChampionshipMatchup
    {
        string GetPlayerName();
    }
}

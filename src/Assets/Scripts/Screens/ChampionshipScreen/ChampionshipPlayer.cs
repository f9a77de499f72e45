using UnityEngine;

namespace Assets.Scripts.Screens.ChampionshipScreen
{
    /// <summary>
    /// A leaf of the bracket, and its name is always returned as the winner.
    /// </summary>
    public class ChampionshipPlayer : MonoBehaviour, IChampionshipMatchup
    {
        public string Name;
        public string GetPlayerName()
        {
            return Name;
        }
    }
}

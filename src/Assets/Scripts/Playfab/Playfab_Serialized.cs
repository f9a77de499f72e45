using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Guns;
using Assets.Scripts.Objects.LeveledCards.Passives;
using Assets.Scripts.Utils.ModifiableValues;
using DorlaVia.Analytics;
using DorlaVia.Data;
using PlayFab.ClientModels;
using System;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// Four integer arrays, one per stat. Serializable so JSON data can fill them.
    /// </summary>
    [Serializable]
    public class StatIncrementsType
    {
        public int[] A;
        public int[] B;
        public int[] C;
        public int[] D;
    }

    /// <summary>
    /// One owned card keyed by TID. AltName starts as empty rather than null.
    /// </summary>
    public class CardInfo<TID>
    {
        public TID ID;
        public int Count;
        public int level;
        public int AbilitySelected;
        public string AltName = string.Empty;
    }
}

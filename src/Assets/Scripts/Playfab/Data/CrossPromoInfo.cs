/*
 * How many times one promoted game has been shown to the player, kept in the saved statistics.
 */
using System;

namespace Assets.Scripts.Playfab.Data
{
    [Serializable]
    public class CrossPromoInfo
    {
        public string Name;
        public int NumOfShowed;
    }
}

/*
 * One card on sale in the shop for the current period, and how many of it the player has bought
 * in this period (the price grows with each one).
 */
using System;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Data.Offers
{
    [Serializable]
    public struct CardOffer
    {
        public CharacterCardID cardID;
        public int numBought;
    }
}

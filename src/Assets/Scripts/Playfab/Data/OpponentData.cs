/*
 * The opponent of a multiplayer match as the game keeps it: who it is, its character with levels,
 * its crowns, country and XP, and its clan when it has one.
 */
using System;
using Assets.Scripts.Data.Character;

namespace Assets.Scripts.Playfab.Data
{
    [Serializable]
    public class OpponentData
    {
        public string PlayfabID;
        public string Name;
        public CharacterSettingsWithLvls Character;
        public int MPPoints;
        public string Country;
        public int XP;

        /// <summary>
        /// The opponent's clan id; null or empty when it has no clan.
        /// </summary>
        public string ClanID;
        public string ClanName;
        public int ClanBadgeHash;
        public string ClanOwner;

        public OpponentType Type;
    }
}

/*
 * One side's card in a match: the character with its levels, how large it is drawn and the team
 * quality it was set up with.
 */
using System;
using Assets.Scripts.Data.Character;

namespace Assets.Scripts.Screens.LevelScreen
{
    [Serializable]
    public class LevelCardSetup
    {
        public CharacterSettingsWithLvls CharacterSettings;

        /// <summary>
        /// Scale of the character on the pitch (1 for a normal opponent).
        /// </summary>
        public float Size = 1f;

        /// <summary>
        /// The team quality before any cap or boost, reported when a campaign match starts.
        /// </summary>
        public int OriginalQuality;
    }
}

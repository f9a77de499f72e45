/*
 * Serializable per-match settings: mode flags, match length, the draw rule, graphic and power-up
 * presets, a power-up cap, four card setups for each side and the level objects.
 */
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Assets.Scripts.SoccerMatchManager
{
    [System.Serializable]
    public class LevelSettings
    {
        public bool                         IsTournament = false;
        public bool                         IsTutorial = false;
        public bool                         IsTutorial2 = false;

        public int                          MatchTime   = 0;
        public bool                         DrawAllowed = false;

        public LevelGraphicPreset           GraphicPreset;
        public PowerUpPreset                PowerUpPreset;

        public int                          MaxActivePowerUps;

        /// <summary>
        /// All eight card setups are created with the object, so both sides' four slots are
        /// non-null on a fresh instance.
        /// </summary>
        public LevelCardSetup               LeftCard1Setup = new LevelCardSetup();
        public LevelCardSetup               LeftCard2Setup = new LevelCardSetup();
        public LevelCardSetup               LeftCard3Setup = new LevelCardSetup();
        public LevelCardSetup               LeftCard4Setup = new LevelCardSetup();

        public LevelCardSetup               RightCard1Setup = new LevelCardSetup();
        public LevelCardSetup               RightCard2Setup = new LevelCardSetup();
        public LevelCardSetup               RightCard3Setup = new LevelCardSetup();
        public LevelCardSetup               RightCard4Setup = new LevelCardSetup();

        /// <summary>
        /// Unlike the card setups, this list has no initializer and stays null until it is assigned
        /// or filled by serialization.
        /// </summary>
        public List<LevelObjectID>          LevelObjects;
        public float                        BrankaHeight = 0.5f;
    }
}

/*
 * Serializable bundle of match rules, tutorial flags, a graphic preset, a power-up preset and four
 * card setups per side. Nothing in it has behaviour of its own.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.BaseClasses;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.LevelScreen.Controls;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    [Serializable]
    public class LevelSettings
    {
        public bool IsTournament;
        public int MatchTime;
        /// <summary>
        /// Draws are off unless set.
        /// </summary>
        public bool DrawAllowed = false;
        public int MaxActivePowerUps;

        /// <summary>
        /// The screen controller reads flags of these names, but from the SoccerMatchManager
        /// settings type.
        /// </summary>
        public bool IsTutorial = false;
        public bool IsTutorial2 = false;

        public LevelGraphicPreset GraphicPreset;
        public PowerUpPreset PowerUpPreset;

        /// <summary>
        /// Every card setup starts as a new empty instance, so a freshly constructed object has no
        /// null setups.
        /// </summary>
        public LevelCardSetup LeftCard1Setup = new LevelCardSetup();
        public LevelCardSetup LeftCard2Setup = new LevelCardSetup();
        public LevelCardSetup LeftCard3Setup = new LevelCardSetup();
        public LevelCardSetup LeftCard4Setup = new LevelCardSetup();

        public LevelCardSetup RightCard1Setup = new LevelCardSetup();
        public LevelCardSetup RightCard2Setup = new LevelCardSetup();
        public LevelCardSetup RightCard3Setup = new LevelCardSetup();
        public LevelCardSetup RightCard4Setup = new LevelCardSetup();
    }
}

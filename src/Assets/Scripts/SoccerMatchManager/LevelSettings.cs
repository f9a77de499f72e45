/*
 * Holds the serializable settings for one match: both sides' card setups and control types,
 * BrankaHeight (default 0.8), match time, draw rule, power-up limit and preset, tutorial flags,
 * graphic preset and level objects.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AI;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;

namespace Assets.Scripts.SoccerMatchManager
{
    [Serializable]
    public class LevelSettings
    {
        public LevelCardSetup PlayerCard;
        public LevelCardSetup OpponentCard;
        public PlayerControlType PlayerControlType;
        public float BrankaHeight = 0.8f;
        public PlayerControlType OpponentControlType;

        /// <summary>
        /// A property rather than a field, so Unity's serializer does not store it with the rest of
        /// the settings.
        /// </summary>
        public BaseSoccerBrain OpponentBrain { get; set; }
        /// <summary>
        /// The default of 1 leaves the multiplier neutral.
        /// </summary>
        public float OpponentNerfMult = 1f;

        public bool IsTournament;

        public int MatchTime;
        public bool DrawAllowed;
        public int MaxActivePowerUps;

        public bool IsTutorial;
        public bool IsTutorial2;

        public LevelGraphicPreset GraphicPreset;
        public PowerUpPreset PowerUpPreset;
        public List<LevelObjectID> LevelObjects;

        /// <summary>
        /// Returns the level of PlayerCard's character. When PlayerCard is null, it logs an error
        /// and returns -1, which marks the missing card.
        /// </summary>
        public int GetSelectedPlayerLevel(int playerIndex)
        {
            if (PlayerCard == null)
            {
                Debug.LogError("Invalid player card");
                return -1;
            }
            return PlayerCard.CharacterSettings.CardLvl;
        }
    }
}

/*
 * ScriptableObject asset, created from the DorlaVia/League Cup/League Level Preset menu. It holds
 * one league level's opponent, match time, power-up, shield, AI and level-object settings, with
 * defaults for newly created assets.
 */
using System.Collections.Generic;
using Assets.Scripts.Graphic.Button;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Objects.Player.Strategy.Clone;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.SoccerMatchManager
{
    [CreateAssetMenu(fileName = "LeagueLevelPreset", menuName = "DorlaVia/League Cup/League Level Preset")]
    public class LeagueLevelPreset : ScriptableObject
    {
        public bool                     RandomOpponent          = false;

        public LevelGraphicPreset       GraphicPreset;
        public PowerUpPreset            PowerUpPreset;

        public int                      OpponentLevel           = 1;
        public int                      OpponentQuality         = 100;
        public float                    OpponentScale           = 1;
        public int                      MatchTime               = 45;

        public int                      MaxPowerUps             = 2;
        public int                      BaseShields             = 1;

        /// <summary>
        /// AIPreset.Default() runs for each new instance, and values saved on the asset replace it
        /// when the asset is loaded.
        /// </summary>
        public AIPreset                 AIPreset                = AIPreset.Default();
        
        [Space (5f)]
        public List<LevelObjectID>      LevelObjects            = new List<LevelObjectID>();
    }
}

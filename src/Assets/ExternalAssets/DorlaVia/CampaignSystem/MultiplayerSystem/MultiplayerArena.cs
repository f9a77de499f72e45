using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [Serializable]
    public class MultiplayerArena : ASeasonMatch
    {
        public PowerUpPreset PowerUpPreset;
        /// <summary>
        /// Range limits only the Inspector slider to 1 to 4; values assigned from code are not
        /// clamped.
        /// </summary>
        [Range(1f, 4f)]
        public float OpponentScale = 1f;
        public int MaxPowerUps = 2;
        public int OpponentShields = 5;
        
        public List<LevelObjectID> LevelObjects = new List<LevelObjectID>();
        public int MatchTime = 45;
    }
}

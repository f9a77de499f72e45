/*
 * A card's three base stats in game units, as CardUpgradeConstants.GetFootballLevelStats gives
 * them for a level: strength (the card's attack), jump and speed. PlayerStats derives the match
 * values from them.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Stats
{
    [Serializable]
    public class PlayerBaseStats
    {
        [SerializeField] private float _baseStrength;
        [SerializeField] private float _baseJump;
        [SerializeField] private float _baseSpeed;

        public float BaseStrength
        {
            get { return _baseStrength; }
        }

        public float BaseJump
        {
            get { return _baseJump; }
        }

        public float BaseSpeed
        {
            get { return _baseSpeed; }
        }

        /// <summary>
        /// Replaces all three at once; the values PlayerStats derives follow on their next read.
        /// </summary>
        public void SetBaseStats(float strength, float jump, float speed)
        {
            _baseStrength = strength;
            _baseJump = jump;
            _baseSpeed = speed;
        }
    }
}

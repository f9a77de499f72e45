/*
 * Shared base for soccer brains. It holds how far toward each end the AI may roam, as fractions of
 * half the field width, and turns those fractions into absolute X borders for the player's side.
 * UpdateDistances must run before FieldBorders or FieldDeltaX are read, because both are computed
 * only there.
 */
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards.Stats;
using DorlaVia.DataStructures.MinMax;
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
    /// <summary>
    /// Base class for brain
    /// </summary>
    public abstract class BaseSoccerBrain : ABrain
    {
        [Header("Playing Field Settings")]
        [Range(0, 1.1f)] public float MaxOffsetFromMiddleOwnSide = 1;
        [Range(0, 1.1f)] public float MaxOffsetFromMiddleOpponentSide = 0.8f;
        
        [Header("Dynamic stats")]
        [DisableInInspector] public float CurrentDynamicHandicap ;
        
        public virtual PlayerStats CustomPlayerStats
        {
            get;
            protected set;
        }

        [System.NonSerialized]
        private MinMaxPair _fieldBorders;
        
        /// <summary>
        /// Defining how far horizontally from the ball can the AI stand
        /// Scales differently for each character in ability info
        /// </summary>
        public MinMaxPair FieldBorders => _fieldBorders;

        [System.NonSerialized]
        private float _fieldDeltaX;

        public float FieldDeltaX => _fieldDeltaX;

        public void UpdateDistances(IPlayerIntelligence playerIntelligence)
        {
            // The following is just a matter of perspective, take it is a representation of "function to be applied"/"operation to be applied"
            switch (playerIntelligence.FieldSide)
            {
                case FieldSide.Left:
                    // On the left side with width 20 and the defaults 1 and 0.8, the borders are
                    // -10 to 8 with a span of 18. On the right side the fractions swap, giving -8
                    // to 10.
                    _fieldBorders.Min = -MaxOffsetFromMiddleOwnSide * playerIntelligence.FieldWidth * 0.5f;
                    _fieldBorders.Max = MaxOffsetFromMiddleOpponentSide * playerIntelligence.FieldWidth * 0.5f;
                    _fieldDeltaX = _fieldBorders.Max - _fieldBorders.Min;

                    break;
                case FieldSide.Right:
                    _fieldBorders.Min = -MaxOffsetFromMiddleOpponentSide * playerIntelligence.FieldWidth * 0.5f;
                    _fieldBorders.Max = MaxOffsetFromMiddleOwnSide * playerIntelligence.FieldWidth * 0.5f;
                    _fieldDeltaX = _fieldBorders.Max - _fieldBorders.Min;
                    break;
            }
        }
    }
}

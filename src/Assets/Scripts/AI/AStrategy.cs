/*
 * Defines the base for a pluggable AI strategy that a brain ranks by priority and, once the
 * strategy is chosen, asks for a decision on each tick. AIBrainPSC clones each strategy before
 * calling Initialize. When the winning strategy changes, it calls OnDisableStrategy on the
 * outgoing one before OnEnableStrategy on the incoming one.
 */
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;

namespace Assets.Scripts.AI
{
    /// <summary>
    /// Represents a strategy for AI
    /// </summary>
    public abstract class AStrategy : ScriptableObject
    {
        public string Name;
        [Expandable] 
        public AISetup Setup;
        /// <summary>
        /// Counts down the brain ticks until UpdatePriority is evaluated again. The brain lowers it
        /// by one on each skipped tick and resets it to UpdateFrameInterval after each evaluation.
        /// </summary>
        [HideInInspector] public int UpdateCounter;

        public abstract int UpdateFrameInterval { get; }

        /// <summary>
        /// Get the actual priority of this strategy
        /// </summary>
        /// <param name="playerIntelligence"></param>
        /// <param name="brain"></param>
        /// <param name="additionalData"></param>
        /// <returns></returns>
        public abstract int UpdatePriority(IPlayerIntelligence playerIntelligence, ABrain brain,
            params object[] additionalData);

        /// <summary>
        /// Called on every Think of the active strategy only; the returned decision directly
        /// overwrites the player's controls.
        /// </summary>
        public abstract AIDecision UpdateAI(IPlayerIntelligence playerIntelligence, ABrain brain);

        public virtual void Initialize(IPlayerIntelligence playerIntelligence, ABrain brain, params object[] additionalData)
        {
            
        }
        
        public virtual void OnDisableStrategy(IPlayerIntelligence playerIntelligence, ABrain brain,
            params object[] additionalData)
        {
            
        }

        public virtual void OnEnableStrategy(IPlayerIntelligence playerIntelligence, ABrain brain, params object[] additionalData)
        {
            
        }
    }
}

using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;

namespace Assets.Scripts.AI
{
    /// <summary>
    /// AI behaviour with own brain
    /// </summary>
    public abstract class ABrain : ScriptableObject
    {
        /// <summary>
        /// Initialize brain
        /// </summary>
        /// <param name="playerIntelligence">Linked player's intelligence</param>
        /// <param name="additionalData">Additional data</param>
        public abstract void Initialize(IPlayerIntelligence playerIntelligence, params object[] additionalData);

        /// <summary>
        /// Update state
        /// </summary>
        /// <param name="playerIntelligence">Linked player's intelligence</param>
        /// <param name="additionalData">Additional data</param>
        public virtual void UpdateState(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {

        }

        /// <summary>
        /// Generate a new AI decision
        /// </summary>
        /// <param name="playerIntelligence">Linked player's intelligence</param>
        /// <param name="additionalData">Additional data</param>
        public abstract void Think(IPlayerIntelligence playerIntelligence, params object[] additionalData);
        
        /// <summary>
        /// Custom gizmos drawing
        /// </summary>
        /// <param name="playerIntelligence">Linked player's intelligence</param>
        /// <param name="additionalData">Additional data</param>
        public virtual void DrawGizmos(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {

        }

        /// <summary>
        /// Custom gizmos drawing. Called OnDrawGizmosSelected().
        /// </summary>
        /// <param name="playerIntelligence">Linked player's intelligence</param>
        /// <param name="additionalData">Additional data</param>
        public virtual void DrawGizmosSelected(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {

        }
    }
}

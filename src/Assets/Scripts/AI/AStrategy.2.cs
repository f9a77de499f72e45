/*
 * Base for AI strategy assets that a soccer brain ranks and runs. The brain polls UpdatePriority,
 * and when the winner changes it calls OnDisableStrategy on the old strategy and OnEnableStrategy
 * on the new one; on each think it asks the active strategy for an AIDecision through UpdateAI.
 */
using UnityEngine;

namespace Assets.Scripts.AI
{
    public abstract class AStrategy : ScriptableObject
	{

        public string Name;

        [Expandable]
        public AISetup Setup;

        [HideInInspector]
        public int UpdateCounter;

        public abstract int UpdateFrameInterval { get; }

        public virtual void Initialize(IPlayerIntelligence playerIntelligence, ABrain brain, params object[] additionalData)
        {

        }

        public virtual void OnDisableStrategy(IPlayerIntelligence playerIntelligence, ABrain brain, params object[] additionalData)
        {

        }

        public virtual void OnEnableStrategy(IPlayerIntelligence playerIntelligence, ABrain brain, params object[] additionalData)
        {

        }

        public abstract int UpdatePriority(IPlayerIntelligence playerIntelligence, ABrain brain, params object[] additionalData);
        public abstract AIDecision UpdateAI(IPlayerIntelligence playerIntelligence, ABrain brain);
    }

}

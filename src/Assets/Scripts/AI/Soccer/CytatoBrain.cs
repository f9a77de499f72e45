/*
 * Both methods are empty, so this brain never writes any controls and keeps no state of its own.
 */
using UnityEngine;

namespace Assets.Scripts.AI.Soccer {
    [CreateAssetMenu(fileName = "CytatoBrain", menuName = "DorlaVia/PlayerAI/Cytato Brain")]
    public class CytatoBrain : BaseSoccerBrain {
        public override void Initialize(IPlayerIntelligence playerIntelligence, object[] additionalData) { }

        public override void Think(IPlayerIntelligence playerIntelligence, object[] additionalData) { }
    }
}

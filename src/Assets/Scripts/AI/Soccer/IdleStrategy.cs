/*
 * Reports the same inspector-set priority on every update, whatever the ball or players do, and
 * changes no decisions of its own.
 */
namespace Assets.Scripts.AI.Soccer {
    [UnityEngine.CreateAssetMenu(fileName = "IdleStrategy", menuName = "DorlaVia/PlayerAI/Strategy/Idle")]
    public class IdleStrategy : BaseSoccerStrategy {
        public int BasePriority;

        public override int UpdatePriority(IPlayerIntelligence playerIntelligence, ABrain brain,
            object[] additionalData) {
            return BasePriority;
        }
    }
}

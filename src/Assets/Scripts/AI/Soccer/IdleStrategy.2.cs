using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
	[CreateAssetMenu( fileName = "IdleStrategy", menuName = "DorlaVia/PlayerAI/Strategy/Idle" )]
	public class IdleStrategy : BaseSoccerStrategy
	{
		public int BasePriority;

		/// <summary>
		/// Constant priority. It is chosen only when every other strategy scores lower.
		/// </summary>
		public override int UpdatePriority( IPlayerIntelligence playerIntelligence, ABrain brain, object[] additionalData )
		{
			return BasePriority;
		}
	}
}

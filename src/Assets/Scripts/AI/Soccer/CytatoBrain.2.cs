using Assets.Scripts.Objects.LeveledCards.Stats;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
	/// <summary>
	/// Both overrides are empty, so this brain sets no controls and keeps no state of its own.
	/// </summary>
	[CreateAssetMenu( fileName = "CytatoBrain", menuName = "DorlaVia/PlayerAI/Cytato Brain" )]
	public class CytatoBrain : BaseSoccerBrain
	{
		public override void Initialize( IPlayerIntelligence playerIntelligence, object[] additionalData )
		{
		}

		public override void Think( IPlayerIntelligence playerIntelligence, object[] additionalData )
		{
		}
	}
}

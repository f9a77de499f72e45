using DorlaVia.EditorUtils.EditorAttributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.AI.Soccer
{
	/// <summary>
	/// Scores how urgently the player must fall back and guard its own net. The returned priority
	/// is compared against the other strategies.
	/// </summary>
	[CreateAssetMenu( fileName = "DefensiveStrategy", menuName = "DorlaVia/PlayerAI/Strategy/Defensive" )]
	public class DefensiveStrategy : BaseSoccerStrategy
	{
		public int BaseHighPriority;
		public int BaseLowPriority;

		[Range( 0, 1 )]
		public float ReactionReachOnOpponentSide = 0.7f;

		[HelpBox( "Normalized distance from middle of the field to opponent's net.\n" + "How far on opponent side will the algorithm check for conditions to switch to this strategy\n" + " - 0 means that the check will run when the ball is on player's side only\n" + " - 1 means that the check will always run because the whole playing field will be considered" )]
		public float ImmediateDefendSwitchDistance = 0.7f;

		[HelpBox( "Normalized distance from player's net. When the ball is closer the strategy gets high priority." )]
		public float LobOffset = 1.3f;

		[HelpBox( "LobOffset defines offset from player in y axis and is used in decision making with bal trajectory data. When the highest point of ball trajectory is higher than player y position plus LobOffset, then the player reacts defensively" )]
		public float ImmediateDefendOffsetFromNet = 0.2f;

		private float _minReactX;
		private float _maxReactX;
		private float _deltaReactX;

		/// <summary>
		/// Builds the x range where defending is considered. It runs from the player's own border
		/// to a point past the middle. Example: FieldWidth 20, reach 0.7, left border -10 gives min
		/// -10, max 7 and delta 17. If FieldSide is neither Left nor Right, all three stay 0.
		/// </summary>
		public override void Initialize( IPlayerIntelligence playerIntelligence, ABrain brain, object[] additionalData )
		{
			base.Initialize( playerIntelligence, brain, additionalData );

			var soccerBrain = (BaseSoccerBrain)brain;

			switch ( playerIntelligence.FieldSide )
			{
				case FieldSide.Left:
					_minReactX = soccerBrain.FieldBorders.Min;
					_maxReactX = playerIntelligence.FieldWidth * 0.5f * ReactionReachOnOpponentSide;
					_deltaReactX = _maxReactX - _minReactX;
					break;
				case FieldSide.Right:
					_maxReactX = soccerBrain.FieldBorders.Max;
					_minReactX = -playerIntelligence.FieldWidth * 0.5f * ReactionReachOnOpponentSide;
					_deltaReactX = _maxReactX - _minReactX;
					break;
			}
		}

		/// <summary>
		/// Returns high as soon as one condition holds. The first check catches a ball that is
		/// already between the player and its own net.
		/// </summary>
		public override int UpdatePriority( IPlayerIntelligence playerIntelligence, ABrain brain, object[] additionalData )
		{
			var soccerIntelligence = (SoccerPlayerIntelligence)playerIntelligence;
			var matchManager = soccerIntelligence.MatchManager;
			var playerPosition = soccerIntelligence.PlayerController.LocalPosition;
			var ballPosition = matchManager.BallController.LocalPosition;
			var ballVelocity = matchManager.BallController.Velocity;

			if ( playerIntelligence.FieldSide == FieldSide.Left )
			{
				if ( ballPosition.x < playerPosition.x )
					return BaseHighPriority;

				// The remaining checks only apply while the ball moves toward the player's own
				// net.
				if ( ballVelocity.x < 0 )
				{
					// A ball above head height counts by reach or by landing point. A lower ball
					// counts only when its arc peaks more than LobOffset above the player.
					if ( ballPosition.y > playerPosition.y + Setup.CharacterBaseHeight )
					{
						// With the example range and switch distance 0.7, the threshold is -10 +
						// 17 * 0.7 = 1.9.
						if ( ballPosition.x < _minReactX + _deltaReactX * ImmediateDefendSwitchDistance )
							return BaseHighPriority;

						// The trajectory calculator may be null, and then this check is skipped.
						if ( matchManager.BallTrajectoryCalculator != null && matchManager.BallTrajectoryCalculator.EndX < playerPosition.x )
							return BaseHighPriority;
					}
					else if ( matchManager.BallTrajectoryCalculator != null && matchManager.BallTrajectoryCalculator.TopPoint.y > playerPosition.y + LobOffset )
						return BaseHighPriority;
				}
			}
			else
			{
				// Mirror of the left-side rules, with x directions reversed.
				if ( ballPosition.x > playerPosition.x )
					return BaseHighPriority;

				if ( ballVelocity.x > 0 )
				{
					if ( ballPosition.y > playerPosition.y + Setup.CharacterBaseHeight )
					{
						// Measured from the right border inward. Example: max 10, delta 17, switch
						// 0.7 gives 10 - 11.9 = -1.9.
						if ( ballPosition.x > _maxReactX - _deltaReactX * ImmediateDefendSwitchDistance )
							return BaseHighPriority;

						if ( matchManager.BallTrajectoryCalculator != null && matchManager.BallTrajectoryCalculator.EndX > playerPosition.x )
							return BaseHighPriority;
					}
					else if ( matchManager.BallTrajectoryCalculator != null && matchManager.BallTrajectoryCalculator.TopPoint.y > playerPosition.y + LobOffset )
						return BaseHighPriority;
				}
			}

			return BaseLowPriority;
		}
	}
}

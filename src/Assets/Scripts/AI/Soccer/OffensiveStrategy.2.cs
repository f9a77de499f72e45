using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.LevelScreen.Powers;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.AI.Soccer
{
	[CreateAssetMenu( fileName = "OffensiveStrategy", menuName = "DorlaVia/PlayerAI/Strategy/Offensive" )]
	public class OffensiveStrategy : BaseSoccerStrategy
	{
		public int BaseHighPriority;
		public int BaseLowPriority;
		public int CloseToBallPriority;

		[Header( "CloserToBall" )]
		public bool OffensiveWhenCloserToBall = true;
		public float MaxVelocity = 2f;
		public float MinDistanceDelta = 1.5f;

		public override int UpdatePriority( IPlayerIntelligence playerIntelligence, ABrain brain, object[] additionalData )
		{
			var soccerIntelligence = (SoccerPlayerIntelligence)playerIntelligence;
			var matchManager = soccerIntelligence.MatchManager;
			var opponentController = soccerIntelligence.OpponentController;
			// Picks the net belonging to the opponent by matching its controller.
			var opponentBranka = matchManager.PlayerLeftController == opponentController ? matchManager.BrankaLeft : matchManager.BrankaRight;

			// A ball scaled above 1.5 or an opponent net below 0.8 height forces low priority.
			// This overrides every check below.
			if ( matchManager.BallController.transform.localScale.x > 1.5f || opponentBranka.HeightMultiplier < 0.8f )
				return BaseLowPriority;

			if ( OffensiveWhenCloserToBall )
			{
				var opponentPosition = opponentController.LocalPosition;
				var ownPosition = soccerIntelligence.PlayerController.LocalPosition;
				var ballPosition = matchManager.BallController.LocalPosition;

				// Only a slow ball is contested. Distances compare x alone.
				if ( matchManager.BallController.Velocity.magnitude < MaxVelocity )
				{
					var ownDistance = Mathf.Abs( ownPosition.x - ballPosition.x );
					var otherDistance = Mathf.Abs( opponentPosition.x - ballPosition.x );

					// Example: own distance 2, opponent 4, delta 1.5. Since 4 > 3.5,
					// CloseToBallPriority is returned.
					if ( otherDistance > ownDistance + MinDistanceDelta )
						return CloseToBallPriority;
				}
			}

			var opponentPower = opponentController.ActivePower;

			if ( opponentPower != null )
			{
				// Any other active opponent power keeps priority low.
				if ( opponentPower is APowerOnOpponent )
					return BaseHighPriority;

				return BaseLowPriority;
			}

			return BaseLowPriority;
		}

		/// <summary>
		/// Same target as the fake offensive: offset from the ball toward the player's own net.
		/// </summary>
		protected override AIDecision DoBasicMoveDecision( SoccerPlayerIntelligence intelligence, BaseSoccerBrain soccerBrain, AIDecision decision )
		{
			float ballRelativeX;

			var ball = intelligence.MatchManager.BallController;
			var ballPosition = ball.LocalPosition;

			if ( intelligence.FieldSide == FieldSide.Left )
				ballRelativeX = ballPosition.x - Setup.OffsetFromTheBall;
			else
				ballRelativeX = ballPosition.x + Setup.OffsetFromTheBall;

			decision.TargetX = ballRelativeX;

			return decision;
		}
	}
}

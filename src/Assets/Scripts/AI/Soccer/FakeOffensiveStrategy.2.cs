using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.LevelScreen.Powers;
using DorlaVia.DataStructures.MinMax;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
	/// <summary>
	/// Periodically turns offensive for a random window, whatever the ball is doing.
	/// </summary>
	[CreateAssetMenu( fileName = "FakeOffensiveStrategy", menuName = "DorlaVia/PlayerAI/Strategy/Fake Offensive" )]
	public class FakeOffensiveStrategy : BaseSoccerStrategy
	{
		public int BaseHighPriority;
		public int BaseLowPriority;

		public bool OffensiveWhenOpponentIdle;
		public int OpponentIdlePriority = 3;

		[MinMax( 0, 20 )]
		public MinMaxPair StrategyFrequency = new MinMaxPair( 4, 8 );
		[MinMax( 0, 10 )]
		public MinMaxPair StrategyDuration = new MinMaxPair( 1, 2 );

		public float RandomJumpChance = 1.5f;

		private float _timeToAct;
		private float _timeToEnd;

		public override void Initialize( IPlayerIntelligence playerIntelligence, ABrain brain, object[] additionalData )
		{
			base.Initialize( playerIntelligence, brain, additionalData );

			RestartTimes( playerIntelligence.PlayTime );
		}

		public override int UpdatePriority( IPlayerIntelligence playerIntelligence, ABrain brain, object[] additionalData )
		{
			// This check runs before the timers. While the opponent's AI is idle, the result
			// ignores the timing window.
			if ( OffensiveWhenOpponentIdle )
			{
				var soccerIntelligence = (SoccerPlayerIntelligence)playerIntelligence;
				var opponentController = soccerIntelligence.OpponentController;
				// Only AI opponents using AIBrainPSC are checked. Any other opponent falls through
				// to the timers.
				if ( opponentController.SoccerPlayerIntelligence != null && opponentController.SoccerPlayerIntelligence.ActiveBrain != null )

				{
					var aiBrain = opponentController.SoccerPlayerIntelligence.ActiveBrain as AIBrainPSC;
					if ( aiBrain != null && aiBrain.ActiveStrategy is IdleStrategy )
						return OpponentIdlePriority;
				}
			}

			var time = playerIntelligence.PlayTime;
			// Priority is high from _timeToAct until the first call after _timeToEnd. That call
			// still returns high while it schedules the next window. Example: at t 10, frequency 6
			// and duration 1.5 give act 16 and end 17.5.
			if ( time > _timeToAct )
			{
				if ( time > _timeToEnd )
					RestartTimes( time );

				return BaseHighPriority;
			}

			return BaseLowPriority;
		}

		/// <summary>
		/// Targets a point OffsetFromTheBall away from the ball, on the player's own-net side.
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

		protected override AIDecision DoBasicJumpDecision( SoccerPlayerIntelligence intelligence, BaseSoccerBrain soccerBrain, AIDecision decision )
		{
			// The base decision comes first. The random roll can add a jump but never cancels one.
			decision = base.DoBasicJumpDecision( intelligence, soccerBrain, decision );

			// A chance of 0 or less never adds a jump.
			if ( RandomJumpChance > 0 && _localRandom.NextDouble() < RandomJumpChance )
				decision.Jump = true;

			return decision;
		}

		/// <summary>
		/// Both times are drawn fresh. The end always follows the start by the drawn duration.
		/// </summary>
		private void RestartTimes( float currentTime )
		{
			_timeToAct = currentTime + StrategyFrequency.RandomValue;
			_timeToEnd = _timeToAct + StrategyDuration.RandomValue;
		}
	}
}

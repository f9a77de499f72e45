/*
 * Makes a computer player press toward the ball in timed bursts: a random wait, then a window of
 * random length with high priority, then a new schedule. During its turn it aims to stand just
 * behind the ball and may force jumps. If the opponent's computer brain is idling, it returns a
 * fixed priority instead.
 */
using DorlaVia.DataStructures.MinMax;

namespace Assets.Scripts.AI.Soccer {
    [UnityEngine.CreateAssetMenu(fileName = "FakeOffensiveStrategy", menuName = "DorlaVia/PlayerAI/Strategy/Fake Offensive")]
    public class FakeOffensiveStrategy : BaseSoccerStrategy {
        public int BaseHighPriority;
        public int BaseLowPriority;
        public bool OffensiveWhenOpponentIdle;
        public int OpponentIdlePriority = 3;
        /// <summary>
        /// Play-time stamps set by RestartTimes. The high-priority window runs from _timeToAct to
        /// _timeToEnd.
        /// </summary>
        private float _timeToAct;
        private float _timeToEnd;

        [MinMax(0, 20)] public MinMaxPair StrategyFrequency = new MinMaxPair(4f, 8f);

        [MinMax(0, 10)] public MinMaxPair StrategyDuration = new MinMaxPair(1f, 2f);

        public float RandomJumpChance = 0.015f;

        public override void Initialize(IPlayerIntelligence playerIntelligence, ABrain brain,
            object[] additionalData) {
            base.Initialize(playerIntelligence, brain, additionalData);
            RestartTimes(playerIntelligence.PlayTime);
        }

        public override int UpdatePriority(IPlayerIntelligence playerIntelligence, ABrain brain,
            object[] additionalData) {
            // The opponent check applies only to an opponent whose active brain is an AIBrainPSC
            // with IdleStrategy active. Other opponents, such as those without a
            // SoccerPlayerIntelligence, go on to the timer.
            if (OffensiveWhenOpponentIdle) {
                var intelligence = (SoccerPlayerIntelligence) playerIntelligence;
                var opponentController = intelligence.OpponentController;
                if (opponentController.SoccerPlayerIntelligence != null &&
                    opponentController.SoccerPlayerIntelligence.ActiveBrain != null) {
                    var activeBrain = opponentController.SoccerPlayerIntelligence.ActiveBrain as AIBrainPSC;
                    if (activeBrain != null && activeBrain.ActiveStrategy is IdleStrategy) {
                        return OpponentIdlePriority;
                    }
                }
            }

            var playTime = playerIntelligence.PlayTime;
            // Example: restarted at time 10 with a frequency draw of 5 and a duration draw of 1.5,
            // the strategy is low until 15 and high until 16.5. The first update after 16.5
            // reschedules, yet still returns high for that update.
            if (playTime > _timeToAct) {
                if (playTime > _timeToEnd) {
                    RestartTimes(playTime);
                }

                return BaseHighPriority;
            }

            return BaseLowPriority;
        }

        protected override AIDecision DoBasicMoveDecision(SoccerPlayerIntelligence intelligence,
            BaseSoccerBrain soccerBrain, AIDecision decision) {
            float activeTargetX;
            var ballController = intelligence.MatchManager.BallController;
            var ballPosition = ballController.LocalPosition;
            // The target sits Setup.OffsetFromTheBall on the lower-x side of the ball for the left
            // player, and on the higher-x side for the right one.
            if (intelligence.FieldSide == FieldSide.Left) {
                activeTargetX = ballPosition.x - Setup.OffsetFromTheBall;
            }
            else {
                activeTargetX = ballPosition.x + Setup.OffsetFromTheBall;
            }

            decision.TargetX = activeTargetX;

            return decision;
        }

        protected override AIDecision DoBasicJumpDecision(SoccerPlayerIntelligence intelligence,
            BaseSoccerBrain soccerBrain, AIDecision decision) {
            decision = base.DoBasicJumpDecision(intelligence, soccerBrain, decision);
            // The base decision's jump is only ever forced on here, never cleared. A chance of
            // zero or less skips the roll.
            if (RandomJumpChance > 0f && _localRandom.NextDouble() < RandomJumpChance) {
                decision.Jump = true;
            }

            return decision;
        }

        private void RestartTimes(float currentTime) {
            _timeToAct = currentTime + StrategyFrequency.RandomValue;
            _timeToEnd = _timeToAct + StrategyDuration.RandomValue;
        }
    }
}

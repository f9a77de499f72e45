/*
 * Base for timed in-match powers. Initialize stores the perk, its level, both players, the ball,
 * both goals and the managers, and reads the duration for that level. It must run before Apply,
 * which otherwise has no duration or manager to work with. Apply registers the power on its
 * target, marks it active, and then runs the subclass hooks for sound, effect and visuals. It also
 * starts a timer on the IngamePowersManager that calls Remove after Duration seconds. Remove
 * undoes the effect and visuals once. The protected ball and player queries let subclasses decide
 * in IsAdvantageousNow whether using the power pays off right now.
 */
using System.Collections;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.EditorUtils.EditorAttributes;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public abstract class APowerController : MonoBehaviour
    {
        /// <summary>
        /// Seconds the power stays on, taken from the perk definition at the level given to
        /// Initialize.
        /// </summary>
        public float Duration { get; private set; }
        /// <summary>
        /// True from Apply until Remove; it guards against applying twice and removing twice.
        /// </summary>
        public bool Active { get; private set; }

        public float EffectStrength;

        public Sprite IconSprite;

        protected PerkDefinition PerkDefinition;
        protected int PerkLevel;

        protected PlayerController Owner;
        protected PlayerController Opponent;
        protected BallController Ball;
        protected BrankaController OwnerGoal;
        protected BrankaController OpponentGoal;
        protected MatchManager MatchManager;

        protected IngamePowersManager IngamePowersManager;

        private Coroutine _autoDeactivationCoroutine;

        public void Initialize(PerkDefinition perkDef, int perkLevel, PlayerController owner, PlayerController opponent, BallController ballController, BrankaController ownerGoal, BrankaController opponentGoal, MatchManager matchManager, IngamePowersManager ingamePowersManager)
        {
            this.PerkDefinition = perkDef;
            this.PerkLevel = perkLevel;
            Owner = owner;
            Opponent = opponent;
            Ball = ballController;
            OwnerGoal = ownerGoal;
            OpponentGoal = opponentGoal;
            MatchManager = matchManager;
            this.IngamePowersManager = ingamePowersManager;
            Duration = PerkDefinition.GetDurationAtLevel(perkLevel);
            DoOnInitialize();
        }

        [ShowAsButton("Apply (debug, works only in play mode on instantiated powers)")]
        public virtual void Apply()
        {
            // && binds before ||, so this returns when a match manager exists and the match is not
            // in the Playing state, or when the power is already active. With no match manager,
            // only Active is checked.
            if (MatchManager != null && MatchManager.CurrentState != MatchManager.MatchState.Playing || Active)
                return;

            // The target is registered before anything else, so the player already points at this
            // power when the effect and visual hooks run.
            RegisterOnTarget();
            Active = true;
            PlayApplySound();
            ApplyPowerEffect();
            ApplyVisual();

            // The timer runs on the manager instead of this component, because the power's own
            // GameObject is left inactive and could not host a coroutine.
            _autoDeactivationCoroutine = IngamePowersManager.StartCoroutine(RemoveSelfAfterSeconds(Duration));
        }

        IEnumerator RemoveSelfAfterSeconds(float duration)
        {
            yield return new WaitForSeconds(duration);
            Remove();
        }

        /// <summary>
        /// Can be called early by other code; the timer is then stopped so it cannot call Remove a
        /// second time.
        /// </summary>
        public void Remove()
        {
            if (!Active)
                return;

            Active = false;

            if (_autoDeactivationCoroutine != null)
            {
                IngamePowersManager.StopCoroutine(_autoDeactivationCoroutine);
            }
            RemovePowerEffect();
            RemoveVisual();
        }

        protected abstract void ApplyPowerEffect();
        protected abstract void RemovePowerEffect();
        protected abstract void PlayApplySound();
        protected abstract void RegisterOnTarget();

        protected virtual void DoOnInitialize()
        {

        }

        protected virtual void ApplyVisual()
        {

        }

        protected virtual void RemoveVisual()
        {

        }

        public abstract bool IsAdvantageousNow();

        /// <summary>
        /// The left player's half is negative x and the right player's half is positive x; a ball
        /// at x = 0 counts as on neither half.
        /// </summary>
        protected bool IsBallOnOwnerSide()
        {
            if (Owner == MatchManager.PlayerLeftController)
            {
                return Ball.Position.x < 0;
            }
            else
            {
                return Ball.Position.x > 0;
            }
        }

        protected bool IsBallApproachingOwner()
        {
            if (Owner == MatchManager.PlayerLeftController)
            {
                return Ball.Velocity.x < 0;
            }
            else
            {
                return Ball.Velocity.x > 0;
            }
        }

        protected bool IsBallOnOpponentSide()
        {
            if (Opponent == MatchManager.PlayerLeftController)
            {
                return Ball.Position.x < 0;
            }
            else
            {
                return Ball.Position.x > 0;
            }
        }

        protected bool IsBallApproachingOpponent()
        {
            if (Opponent == MatchManager.PlayerLeftController)
            {
                return Ball.Velocity.x < 0;
            }
            else
            {
                return Ball.Velocity.x > 0;
            }
        }

        protected bool IsBallFlyingHigh()
        {
            // With a trajectory calculator, the ball counts as high when its top point is more
            // than 1.3 units above the owner. Without one, its current height is compared with the
            // owner's goal point.
            float heightTolerance = 1.3f;
            if (MatchManager.BallTrajectoryCalculator != null)
            {
                return MatchManager.BallTrajectoryCalculator.TopPoint.y > Owner.Position.y + heightTolerance;
            }
            else
            {
                return Ball.transform.position.y > OwnerGoal.GetBrankaGoalPoint().y;
            }
        }

        protected bool IsBallMovingHorizontally()
        {
            float ballHorizontalVelocity = MatchManager.BallController.Velocity.x;
            // Speeds of more than 3 units per second along x, in either direction, count as
            // horizontal movement.
            return Mathf.Abs(ballHorizontalVelocity) > 3;
        }

        protected bool IsBallBehindOwner()
        {
            if (Owner == MatchManager.PlayerLeftController)
            {
                return Ball.transform.position.x < Owner.transform.position.x;
            }
            else
            {
                return Ball.transform.position.x > Owner.transform.position.x;
            }
        }

        protected bool IsBallBehindOpponent()
        {
            if (Opponent == MatchManager.PlayerLeftController)
            {
                return Ball.transform.position.x < Opponent.transform.position.x;
            }
            else
            {
                return Ball.transform.position.x > Opponent.transform.position.x;
            }
        }

        protected bool IsBallCloserToOwner()
        {
            // Squared distances are compared, which gives the same order as real distances without
            // a square root. At equal distance both this and IsBallCloserToOpponent return false.
            return Vector3.SqrMagnitude(Ball.transform.position - Owner.transform.position) < Vector3.SqrMagnitude(Ball.transform.position - Opponent.transform.position);
        }

        protected bool IsBallCloserToOpponent()
        {
            return Vector3.SqrMagnitude(Ball.transform.position - Opponent.transform.position) < Vector3.SqrMagnitude(Ball.transform.position - Owner.transform.position);
        }

        protected bool IsOpponentFarFromTheirGoal()
        {
            // True when the opponent and their goal have opposite signs of x, meaning they stand
            // in the other half. For example, opponent x = -2 and goal x = 8 gives -1 against 1,
            // so true. Mathf.Sign returns 1 for 0, so x = 0 counts as the positive side.
            return Mathf.Sign(Opponent.transform.position.x) != Mathf.Sign(OpponentGoal.transform.position.x);
        }

        protected bool IsOpponentWeakened()
        {
            // The opponent counts as weakened while the power registered on them comes from the
            // opponent-targeting branch.
            return Opponent.ActivePower is APowerOnOpponent;
        }
    }
}

/*
 * Gives the owner's next kick a fireball. While active, the ball shows a fire trail and the
 * owner's kick event is watched. The first kick ends the power and redirects the ball at the
 * opponent's goal point with ShootEnergy. The AI uses it when the owner can kick and the ball is
 * approaching them from the front, closer to them than to the opponent.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Player;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerFireball : APowerOnOwner
    {
        private bool _kicked;

        public float ShootEnergy = 12f;

        protected override void DoOnInitialize()
        {
            base.DoOnInitialize();
            // Automatic trail handling is turned off, because this power sets the ball's trail
            // itself.
            DisableAutoTrail = true;
        }

        protected override void ApplyPowerEffect()
        {
            _kicked = false;
            Ball.EnableFireTrail(Owner);

            Owner.OnBallKicked += OnKickedFireball;
        }

        protected override void RemovePowerEffect()
        {
            Owner.OnBallKicked -= OnKickedFireball;

            // Restores the regular trail only for an unkicked fireball whose trail is still this
            // owner's, so a trail set by someone else is left alone.
            if (!_kicked && Ball.CurrentTrailTrigger == Owner)
                Ball.EnableRegularTrail();
        }

        protected override void ApplyVisual()
        {
            base.ApplyVisual();
            IngamePowersManager.CreateFlyTrail(Owner.transform.position, Ball.transform, IconSprite);
        }

        protected override void PlayApplySound()
            => SoundManager.PlaySFX(SoundModel.Instance.EffectBoot);

        protected override void RegisterOnTarget()
        {
        }

        public override bool IsAdvantageousNow()
        {
            if (!Owner.KickEnabled)
                return false;

            return IsBallApproachingOwner() && !IsBallBehindOwner() && !IsBallBehindOwner() && IsBallCloserToOwner();
        }

        private void OnKickedFireball(PlayerController player, KickType kickType)
        {
            // Set first so that, from here on, RemovePowerEffect leaves the trail alone for a
            // kicked fireball.
            _kicked = true;

            Remove();
            Ball.EnableFireTrail(Owner);
            // The fire trail is set after Remove, so the shot keeps its fire trail after the power
            // ends.
            Ball.KickTowardsObject(OpponentGoal.GetBrankaGoalPoint(), ShootEnergy);
        }
    }
}

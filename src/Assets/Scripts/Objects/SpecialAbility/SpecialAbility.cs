using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;

namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// A match player's special ability: whom it belongs to and whether it is in force (a
    /// neutralizing action switches the opponent's off for a while).
    /// </summary>
    public class SpecialAbility
    {
        private readonly MatchPlayer _owner;
        private readonly PlayerController _playerController;
        private readonly PlayerController _opponentController;
        private readonly PowerUpManager _powerUpManager;

        public bool IsEnabled { get; private set; }

        public SpecialAbility(MatchPlayer owner, PlayerController playerController, PlayerController opponentController,
            PowerUpManager powerUpManager)
        {
            _owner = owner;
            _playerController = playerController;
            _opponentController = opponentController;
            _powerUpManager = powerUpManager;
            IsEnabled = true;
        }

        public void SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
        }
    }
}

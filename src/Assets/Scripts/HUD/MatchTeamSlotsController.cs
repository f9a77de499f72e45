using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.HUD
{
    public class MatchTeamSlotsController : MonoBehaviour
    {
        public MatchPlayerSlotController[] PlayerSlotsLeft = new MatchPlayerSlotController[4];
        public MatchPlayerSlotController[] PlayerSlotsRight = new MatchPlayerSlotController[4];

        int _availablePlayersLeft;
        int _availablePlayersRight;

        public void InitializeFromPlayerControllers(PlayerController leftPlayer, PlayerController rightPlayer)
        {
            // Both controllers must be non-null, and each array needs four assigned slots. A
            // roster shorter than four leaves the remaining slots empty.
            for (int i = 0; i < 4; i++)
            {
                PlayerSlotsLeft[i].InitializeFromMatchPlayer((i < leftPlayer.Players.Count) ? leftPlayer.Players[i] : null );
                PlayerSlotsRight[i].InitializeFromMatchPlayer((i < rightPlayer.Players.Count) ? rightPlayer.Players[i] : null);
            }

            // Null and Undefined entries are not counted. Entries past the fourth are counted even
            // though no slot shows them.
            _availablePlayersLeft = leftPlayer.Players.Count(card => card != null && card.CardID != CardID.Undefined);
            _availablePlayersRight = rightPlayer.Players.Count(card => card != null && card.CardID != CardID.Undefined);
        }
    }
}

/*
 * Shows the player's own rank on one leaderboard as text. On enable it displays the cached rank,
 * subscribes to own-position refreshes and asks the server for data only when none is recent and
 * no load is in progress. The leaderboard is resolved lazily by type and cached.
 */
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic {
    public class LeaderboardPositionDisplay : MonoBehaviour {

        public LeaderboardType LeaderboardType;
        public TextMeshProUGUI PositionDisplay;
        private Leaderboard _leaderboard;

        /// <summary>
        /// Resolved on first use and cached, so LeaderboardType must be set before the component is
        /// enabled.
        /// </summary>
        private Leaderboard Leaderboard {
            get {
                if (_leaderboard == null) {
                    _leaderboard = Leaderboards.Instance.GetLeaderboard(LeaderboardType);
                }

                return _leaderboard;
            }
        }

        private void OnEnable() {
            RefreshPosition();

            Leaderboard.SignalOnOwnPositionRefreshed.AddListener(RefreshPosition);
            // Skips the request when data is recent or a load is already running, so repeated
            // enables do not stack requests.
            if (!Leaderboard.IsLoadedAndRecent && !Leaderboard.IsLoading && !Leaderboard.IsLoadingOwnPosition) {
                Leaderboard.UpdateFromServer();
            }
        }

        private void OnDisable() {
            Leaderboard.SignalOnOwnPositionRefreshed.RemoveListener(RefreshPosition);
        }

        /// <summary>
        /// Position is zero-based: Position 0 shows "#1" and Position 4 shows "#5". No entry or a
        /// negative position shows "---".
        /// </summary>
        private void RefreshPosition() {
            if (Leaderboard.OwnEntry != null && Leaderboard.OwnEntry.Position >= 0) {
                PositionDisplay.text = "#" + (Leaderboard.OwnEntry.Position + 1);
            } else {
                PositionDisplay.text = "---";
            }
        }
    }
}

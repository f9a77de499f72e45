/*
 * The ranking list of the leaderboard window: one row per entry of the shown leaderboard, the
 * player's own row highlighted. UpdateShownLeaderBoard shows the board at once when it was loaded
 * recently and otherwise asks the server for it, showing the loading pop-up until the board
 * arrives. Rows are made from EntryPrefab under the scroll content and reused on later fills.
 */
using System.Collections.Generic;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Server.Playfab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class LeaderboardDisplayController : ABaseLeaderboard<LeaderboardEntryDisplay>
    {
        public LeaderboardType ShownLeaderboard = LeaderboardType.Global;

        public Color PlayerRowColor = new Color(1f, 0.92f, 0.6f, 1f);
        public Color OtherRowColor = Color.white;

        private readonly List<LeaderboardEntryDisplay> _rows = new List<LeaderboardEntryDisplay>();
        private Playfab.Data.Leaderboard _listenedBoard;

        /// <summary>
        /// Index of the player's row among the shown rows, or -1 when the player is not listed.
        /// </summary>
        private int _playerRowIndex = -1;

        public void UpdateShownLeaderBoard()
        {
            Playfab.Data.Leaderboard board = Leaderboards.Instance.GetLeaderboard(ShownLeaderboard);
            if (board == null)
            {
                FillRows(null);
                return;
            }

            if (board.IsLoadedAndRecent)
            {
                FillRows(board);
                return;
            }

            StopListening();
            _listenedBoard = board;
            _listenedBoard.SignalOnLoaded.AddListener(OnBoardLoaded);
            SetLoading(true);
            board.UpdateFromServer();
        }

        private void OnDestroy()
        {
            StopListening();
        }

        private void OnBoardLoaded()
        {
            Playfab.Data.Leaderboard board = _listenedBoard;
            StopListening();
            SetLoading(false);
            FillRows(board);
        }

        private void StopListening()
        {
            if (_listenedBoard != null)
            {
                _listenedBoard.SignalOnLoaded.RemoveListener(OnBoardLoaded);
                _listenedBoard = null;
            }
        }

        private void SetLoading(bool loading)
        {
            if (LoadingPopUp != null)
            {
                LoadingPopUp.SetActive(loading);
            }
        }

        /// <summary>
        /// Shows one row per entry, in the board's order; rows left over from a longer list are
        /// hidden.
        /// </summary>
        private void FillRows(Playfab.Data.Leaderboard board)
        {
            List<PlayerLeaderboardEntry> entries = board != null && board.Entries != null
                ? board.Entries
                : new List<PlayerLeaderboardEntry>();
            string playerID = PlayfabManager.Instance != null ? PlayfabManager.Instance.PlayfabId : null;

            _playerRowIndex = -1;
            for (int i = 0; i < entries.Count; i++)
            {
                LeaderboardEntryDisplay row = GetRow(i);
                if (row == null)
                {
                    break;
                }

                bool isPlayer = !string.IsNullOrEmpty(playerID) && entries[i].PlayFabId == playerID;
                if (isPlayer)
                {
                    _playerRowIndex = i;
                }
                row.gameObject.SetActive(true);
                row.Initialize(entries[i], isPlayer ? PlayerRowColor : OtherRowColor);
            }

            for (int i = entries.Count; i < _rows.Count; i++)
            {
                _rows[i].gameObject.SetActive(false);
            }
        }

        private LeaderboardEntryDisplay GetRow(int index)
        {
            if (index < _rows.Count)
            {
                return _rows[index];
            }

            if (EntryPrefab == null)
            {
                return null;
            }

            Transform parent = ScrollRect != null && ScrollRect.content != null ? ScrollRect.content : transform;
            GameObject rowObject = Instantiate(EntryPrefab, parent);
            LeaderboardEntryDisplay row = rowObject.GetComponent<LeaderboardEntryDisplay>();
            if (row != null)
            {
                _rows.Add(row);
            }
            return row;
        }

        /// <summary>
        /// The vertical scroll position that shows the player's row: 1 is the top of the list and 0
        /// the bottom, so the first row is 1 and the last 0.
        /// </summary>
        protected override float GetPlayerEntryScrollPosition()
        {
            int shown = 0;
            for (int i = 0; i < _rows.Count; i++)
            {
                if (_rows[i].gameObject.activeSelf)
                {
                    shown++;
                }
            }

            if (_playerRowIndex < 0 || shown <= 1)
            {
                return 1f;
            }
            return 1f - (float)_playerRowIndex / (shown - 1);
        }
    }
}

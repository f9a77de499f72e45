/*
 * Shows a list of clan rows built from a prefab, either ranked by crowns in leaderboard mode or in
 * arrival order without positions. Rows are pooled: HideEntries deactivates every visible row and
 * moves it to a hidden pool, and GetEntry reactivates pooled rows before instantiating new ones,
 * so callers hide the old rows before refilling. IsLeaderboard must be set before AddClan runs,
 * because AddClan reads it for every row.
 */
using Assets.Scripts.Data.Multiplayer;
using DorlaVia.View.Window;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WindowManager = DorlaVia.View.Window.WindowManager;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanLeaderboardDisplayController : MonoBehaviour
    {
        public GameObject ClanEntryPrefab;

        /// <summary>
        /// Visible rows; in leaderboard mode their order matches their sibling order under this
        /// transform.
        /// </summary>
        private List<ClanLeaderboardEntryDisplay> _entries = new List<ClanLeaderboardEntryDisplay>();
        /// <summary>
        /// Deactivated rows waiting for reuse; GetEntry takes from the end.
        /// </summary>
        private List<ClanLeaderboardEntryDisplay> _hiddenEntries = new List<ClanLeaderboardEntryDisplay>();

        public bool IsLeaderboard { get; internal set; }

        public void DisplayClans(List<ClanSimpleData> clans)
        {
            foreach (var item in clans)
            {
                AddClan(item);
            }
        }

        public void HideEntries()
        {
            for (int i = 0; i < _entries.Count; i++)
            {
                _entries[i].gameObject.SetActive(false);
            }
            // Swaps the lists instead of copying them: the visible list, now holding every row,
            // becomes the pool, and the old pool object is cleared and reused as the empty visible
            // list.
            List<ClanLeaderboardEntryDisplay> temp = _hiddenEntries;
            _entries.AddRange(_hiddenEntries);
            _hiddenEntries = _entries;
            _entries = temp;
            _entries.Clear();
        }

        public void AddClan(ClanSimpleData clan)
        {
            if (!ClanEntryPrefab)
                return;

            if (IsLeaderboard)
            {
                bool added = false;
                // Inserts before the first row with fewer crowns, so a tie lands after the
                // existing rows, and every later row is renumbered. Example: with rows of 50 and
                // 30 crowns, adding 40 inserts at index 1 as position 2, and the next pass, now at
                // index 2, renumbers the 30 row to position 3.
                for (int i = 0; i < _entries.Count; i++)
                {
                    if (!added)
                    {
                        if (_entries[i].Data.Crowns < clan.Crowns)
                        {
                            ClanLeaderboardEntryDisplay entryDisplay = GetEntry();
                            entryDisplay.DisplayData(clan, i + 1);
                            _entries.Insert(i, entryDisplay);
                            entryDisplay.transform.SetSiblingIndex(i);
                            added = true;
                        }
                    }
                    else
                    {
                        _entries[i].UpdatePosition(i + 1);
                        _entries[i].transform.SetSiblingIndex(i);
                    }
                }

                // No row had fewer crowns, so the clan goes last.
                if (!added)
                {
                    ClanLeaderboardEntryDisplay entryDisplay = GetEntry();
                    entryDisplay.DisplayData(clan, _entries.Count + 1);
                    _entries.Add(entryDisplay);
                }
            }
            else
            {
                ClanLeaderboardEntryDisplay entryDisplay = GetEntry();
                // -1 makes the row hide its position display.
                entryDisplay.DisplayData(clan, -1);
                _entries.Add(entryDisplay);
            }
        }

        private ClanLeaderboardEntryDisplay GetEntry()
        {
            ClanLeaderboardEntryDisplay ret;
            if (_hiddenEntries.Count > 0)
            {
                ret = _hiddenEntries[_hiddenEntries.Count - 1];
                ret.gameObject.SetActive(true);
                _hiddenEntries.RemoveAt(_hiddenEntries.Count - 1);
                // Moves the reused row to the end of the layout, which is where a newly
                // instantiated child appears.
                ret.transform.SetAsLastSibling();
            }
            else
            {
                GameObject entryObj = Instantiate(ClanEntryPrefab, transform);
                ret = entryObj.GetComponent<ClanLeaderboardEntryDisplay>();
            }
            return ret;
        }

        public void ClearDisplay()
        {
            // Destroys only visible rows; pooled rows stay.
            for (int i = 0; i < _entries.Count; i++)
            {
                Destroy(_entries[i].gameObject);
            }
            _entries.Clear();
        }
    }
}

/*
 * Switches match-state banners: red or blue winner, goal, overtime and get ready. Each activation
 * turns on one banner and hides the other result banners. Goal, overtime and get-ready banners
 * hide themselves after 2.5 seconds, and a goal also shows the spectators for the same time.
 */
namespace Assets.Scripts.UI {
    using System.Collections;
    using UnityEngine;

    public class TableActivator : MonoBehaviour {
        public GameObject RedTable;      
        public GameObject BlueTable;
        public GameObject GoalTable;
        public GameObject OvertimeTable;
        public GameObject GetReadyTable;
        public GameObject Spectators;

        /// <summary>
        /// Only the goal banner's timer is stored, so a second goal restarts its 2.5 seconds; the
        /// spectators' timer is not restarted.
        /// </summary>
        private Coroutine _activeCoroutine;

        public void ActivateWinnerRedTable() {
            ActivateTableAndDeactivateOthers(RedTable);   
        }

        public void ActivateWinnerBlueTable() {
            ActivateTableAndDeactivateOthers(BlueTable);        
        }

        public void ActivateGoalTable() {
            ActivateTableAndDeactivateOthers(GoalTable);   
            if (Spectators) {
                Spectators.SetActive(true);
            }
            if (_activeCoroutine != null) {
                StopCoroutine(_activeCoroutine); 
            }
            _activeCoroutine = StartCoroutine(WaitAndDeactivate(GoalTable, 2.5f));
            StartCoroutine(WaitAndDeactivate(Spectators, 2.5f));

        }

        public void ActivateOvertimeTable() {
            ActivateTableAndDeactivateOthers(OvertimeTable);
            StartCoroutine(WaitAndDeactivate(OvertimeTable, 2.5f));
        }

        public void ActivateGetReadyTable() {
            ActivateTableAndDeactivateOthers(GetReadyTable);
            StartCoroutine(WaitAndDeactivate(GetReadyTable, 2.5f));
        }

        private void ActivateTableAndDeactivateOthers(GameObject tableToActivate) {
            // GetReadyTable and Spectators are not in this list, so they are hidden only by their
            // timers.
            GameObject[] tables = { RedTable, BlueTable, GoalTable, OvertimeTable };
            foreach (GameObject table in tables) {
                if (table != null) {
                    table.SetActive(table == tableToActivate);
                }
            }
        }

        private IEnumerator WaitAndDeactivate(GameObject objToDeactivate, float time) {
            yield return new WaitForSeconds(time);
            if (objToDeactivate) {
                objToDeactivate.SetActive(false);
            }
            // Only the goal banner's own timer clears the stored goal coroutine.
            if (objToDeactivate == GoalTable) {
                _activeCoroutine = null;
            }
        }
    }
}

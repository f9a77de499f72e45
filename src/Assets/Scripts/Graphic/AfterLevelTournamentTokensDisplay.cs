/*
 * Shows the point difference of the last match result in the daily, weekly and monthly labels. It
 * refreshes on enable and again whenever PlayfabManager signals new match results, and it
 * unsubscribes on disable.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class AfterLevelTournamentTokensDisplay : MonoBehaviour
    {
        public TextMeshProUGUI TokensDaily;
        public TextMeshProUGUI TokensWeekly;
        public TextMeshProUGUI TokensMonthly;

        public void UpdateValues() {
            if (Singleton<PlayfabManager>.Instance.LastMatchResults != null) {
                var value = Singleton<PlayfabManager>.Instance.LastMatchResults.PtsDiff;
                // Positive values get an explicit sign: 5 becomes "+5", -3 stays "-3", and 0 stays
                // "0". When LastMatchResults is null, the labels keep their old text.
                var textValue = value > 0 ? $"+{value}" : value.ToString();
                TokensDaily.text = textValue;
                TokensWeekly.text = textValue;
                TokensMonthly.text = textValue;
            }
        }

        void OnEnable() {
            UpdateValues();
            Singleton<PlayfabManager>.Instance.SignalOnMatchResultsReceived.AddListener(UpdateValues);
        }

        void OnDisable() {
            Singleton<PlayfabManager>.Instance.SignalOnMatchResultsReceived.RemoveListener(UpdateValues);
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.ChampionshipSystem
{
    /// <summary>
    /// Manager that stands in for backend readiness with a random real-time wait before starting
    /// the tournament or a match.
    /// </summary>
    public class ChampionshipManagerAsync : AChampionshipManager
    {
        public float StartChampionshipMinDelay = 1.5f;
        public float StartMatchMinDelay = 1.05f;
        public float FakeLoadingDelaySpread = 1.2f;

        public override void StartChampionshipOnceReady()
        {
            // This check only logs an error and still goes on to start, so the stage is reset to
            // Spider and the round to Quarterfinals.
            if (CurrentStage != Stage.Before)
            {
                Debug.LogError("Start championship changed even though current state is Stage." + CurrentStage);
            }
            StartCoroutine(StartChampionshipCoroutine());
        }

        public override void StartMatchOnceReady()
        {
            StartCoroutine(StartMatchCoroutine());
        }

        private IEnumerator StartChampionshipCoroutine()
        {
            // Random.Range on floats includes both ends, so with the defaults the wait falls
            // between 1.5 and 2.7 seconds.
            float delayLength = Random.Range(StartChampionshipMinDelay, StartChampionshipMinDelay + FakeLoadingDelaySpread);
            // This is realtime, so a timeScale of 0 does not stall it.
            yield return new WaitForSecondsRealtime(delayLength);
            // Stage is set before round, so stage listeners run while the old round is still
            // current.
            CurrentStage = Stage.Spider;
            CurrentRound = Round.Quarterfinals;
            // This is dispatched last, so listeners already see the new stage and round.
            _onChampionshipStartedSignal.Dispatch();
        }

        private IEnumerator StartMatchCoroutine()
        {
            float delayLength = Random.Range(StartMatchMinDelay, StartMatchMinDelay + FakeLoadingDelaySpread);
            yield return new WaitForSecondsRealtime(delayLength);
            _onMatchStartedSignal.Dispatch();
        }
    }
}

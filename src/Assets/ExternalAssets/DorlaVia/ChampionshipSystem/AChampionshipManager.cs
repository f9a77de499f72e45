using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.Advertisements;
using strange.extensions.signal.impl;
using UnityEngine.UI;

namespace Assets.ExternalAssets.DorlaVia.ChampionshipSystem
{
    /// <summary>
    /// Abstract singleton that holds the tournament stage, the current round and the trophy counts,
    /// and raises a signal on each change. Subclasses decide when a start or a match actually
    /// begins.
    /// </summary>
    public abstract class AChampionshipManager : Singleton<AChampionshipManager>, IChampionship
    {
        public int CupsGold;
        public int CupsSilver;
        public int CupsBronze;

        /// <summary>
        /// No code in this class assigns Spider, so it stays null unless a subclass sets it.
        /// </summary>
        public ChampionshipSpider Spider { get; private set; }
        protected Signal<ChampionshipSpider> _onSpiderChanged = new Signal<ChampionshipSpider>();
        public Signal<ChampionshipSpider> OnSpiderChangedSignal { get { return _onSpiderChanged; } }

        protected Signal<Stage> _onStageChangedSignal = new Signal<Stage>();
        public Signal<Stage> OnStageChangedSignal { get { return _onStageChangedSignal; } }

        protected Signal<Round> _onRoundChangedSignal = new Signal<Round>();
        public Signal<Round> OnRoundChangedSignal { get { return _onRoundChangedSignal; } }

        protected Signal _onChampionshipStartedSignal = new Signal();
        public Signal OnChampionshipStartedSignal { get { return _onChampionshipStartedSignal; } }

        protected Signal _onMatchStartedSignal = new Signal();
        public Signal OnMatchStartedSignal { get { return _onMatchStartedSignal; } }


        private Stage _currentStage;

        public Stage CurrentStage
        {
            get { return _currentStage; }
            // Dispatches on every assignment, even when the value does not change, so listeners
            // must tolerate repeated values.
            set
            {
                _currentStage = value;
                _onStageChangedSignal.Dispatch(_currentStage);
            }
        }

        private Round _currentRound;
        
        public Round CurrentRound
        {
            get { return _currentRound; }
            // Dispatches on every assignment, even when the value does not change, just like
            // CurrentStage.
            set
            {
                _currentRound = value;
                _onRoundChangedSignal.Dispatch(_currentRound);
            }
        }

        /// <summary>
        /// Implementations raise OnChampionshipStartedSignal once the start has finished, and
        /// callers wait on that signal.
        /// </summary>
        public abstract void StartChampionshipOnceReady();
        public abstract void StartMatchOnceReady();
    }
}

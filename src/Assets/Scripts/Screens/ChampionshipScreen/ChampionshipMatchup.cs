using UnityEngine;

using strange.extensions.signal.impl;

namespace Assets.Scripts.Screens.ChampionshipScreen
{
    /// <summary>
    /// A bracket node whose two sides are players or earlier matchups. A change in any child
    /// matchup bubbles up through OnChanged.
    /// </summary>
    public class ChampionshipMatchup : IChampionshipMatchup
    {
        public enum State
        {
            Undecided,
            Player1Won,
            Player2Won
        }

        private State _currentState;

        private Signal _onChanged = new Signal();
        
        public IChampionshipMatchup Player1;
        public IChampionshipMatchup Player2;

        public ChampionshipMatchup(IChampionshipMatchup player1, IChampionshipMatchup player2)
        {
            Player1 = player1;
            Player2 = player2;

            RegisterChangeListener(Player1);
            RegisterChangeListener(Player2);
        }

        public State CurrentState
        {
            get { return _currentState; }
            set
            {
                // Dispatches even when the state is unchanged.
                _currentState = value;
                _onChanged.Dispatch();
            }
        }

        public Signal OnChanged { get { return _onChanged; } }
        
        /// <summary>
        /// Returns the winner's name, or an empty string while the matchup is undecided.
        /// </summary>
        public string GetPlayerName()
        {
            switch (_currentState)
            {
                case State.Player1Won:
                    return Player1.GetPlayerName();
                case State.Player2Won:
                    return Player2.GetPlayerName();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The finalizer runs on the GC thread at an unpredictable time, and the listener removal
        /// happens only there.
        /// </summary>
        ~ChampionshipMatchup()
        {
            UnregisterChangeListener(Player1);
            UnregisterChangeListener(Player2);
        }

        private void RegisterChangeListener(IChampionshipMatchup matchup)
        {
            // Only child matchups have a signal to listen to. Players and null sides are skipped.
            if (matchup != null && matchup is ChampionshipMatchup)
            {
                ChampionshipMatchup match = (ChampionshipMatchup)matchup;
                match.OnChanged.AddListener(OnChildChanged);
            }
        }

        private void UnregisterChangeListener(IChampionshipMatchup matchup)
        {
            if (matchup != null && matchup is ChampionshipMatchup)
            {
                ChampionshipMatchup match = (ChampionshipMatchup)matchup;
                match.OnChanged.RemoveListener(OnChildChanged);
            }
        }

        private void OnChildChanged()
        {
            _onChanged.Dispatch();
        }
    }
}

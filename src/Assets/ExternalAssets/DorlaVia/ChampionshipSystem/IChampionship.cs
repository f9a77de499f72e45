using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.ExternalAssets.DorlaVia.ChampionshipSystem
{
    /// <summary>
    /// Tournament contract: state change signals, plus start requests that finish asynchronously.
    /// </summary>
    public interface IChampionship
    {
        ChampionshipSpider Spider { get; }
        Signal<ChampionshipSpider> OnSpiderChangedSignal { get; }

        Signal<Stage> OnStageChangedSignal { get; }

        Signal<Round> OnRoundChangedSignal { get; }

        Signal OnChampionshipStartedSignal { get; }

        Signal OnMatchStartedSignal { get; }
        
        void StartChampionshipOnceReady();

        void StartMatchOnceReady();
    }

    /// <summary>
    /// Spider is the stage in which the bracket is shown.
    /// </summary>
    public enum Stage
    {
        Before,
        Spider,
        After
    }

    public enum Round
    {
        /// <summary>
        /// None means no round, and the screen then hides every bracket view.
        /// </summary>
        None,
        Quarterfinals,
        Semifinals,
        Finals
    }
}

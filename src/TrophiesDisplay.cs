using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core;
using Assets.ExternalAssets.DorlaVia.ChampionshipSystem;

/// <summary>
/// Shows the gold, silver and bronze trophy counts. It refreshes on enable and on every stage
/// change, because counts may change when a stage ends.
/// </summary>
public class TrophiesDisplay : MonoBehaviour
{
    public Text GoldCountDisplay;
    public Text SilverCountDisplay;
    public Text BronzeCountDisplay;

    public void Refresh()
    {
        if (GoldCountDisplay != null)
        {
            GoldCountDisplay.text = Singleton<AChampionshipManager>.Instance.CupsGold.ToString();
        }
        if (SilverCountDisplay != null)
        {
            SilverCountDisplay.text = Singleton<AChampionshipManager>.Instance.CupsSilver.ToString();
        }
        if (BronzeCountDisplay != null)
        {
            BronzeCountDisplay.text = Singleton<AChampionshipManager>.Instance.CupsBronze.ToString();
        }
    }

    private void OnEnable()
    {
        Refresh();
        // The manager must exist before this is enabled. Unlike OnDisable, there is no null check
        // here.
        Singleton<AChampionshipManager>.Instance.OnStageChangedSignal.AddListener(OnStageChanged);
    }

    private void OnDisable()
    {
        // The manager may already be gone during teardown.
        if (Singleton<AChampionshipManager>.Instance != null)
        {
            Singleton<AChampionshipManager>.Instance.OnStageChangedSignal.RemoveListener(OnStageChanged);
        }
    }

    private void OnStageChanged(Stage stage)
    {
        Refresh();
    }
}

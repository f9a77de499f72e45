using System.Collections.Generic;
using Assets.Scripts.Core;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using PlayFab.ClientModels;
using UnityEngine;
using Assets.Scripts.Utils;


/// <summary>
/// Supplies the tournament keys for the combined player info request.
/// </summary>
public class ChampionshipPlayfab : PlayfabController
{
    public static ChampionshipPlayfab Instance;

    private void Awake()
    {
        if (Instance != null)
        {
            // Destroys only this component on a duplicate and leaves its GameObject in place.
            Destroy(this);
            return;
        }
        Instance = this;
        PlayfabManager.Instance.SignalGetCombinedData.AddListener(FillCombinedData);
    }

    private void FillCombinedData()
    {
        // Overwrites InfoRequestParam as a whole, so any keys another listener set before this are
        // lost.
        PlayfabManager.Instance.InfoRequestParam = new GetPlayerCombinedInfoRequestParams
        {
            UserDataKeys = new List<string>(),
            TitleDataKeys = new List<string>(_titleDataKeys),
            UserReadOnlyDataKeys = new List<string>(_playerReadOnlyDataKeys),
            PlayerStatisticNames = new List<string>(),
        };
    }

    private static readonly string[] _playerReadOnlyDataKeys =
    {
        "ChampionshipState"
    };

    private static readonly string[] _titleDataKeys =
    {
        "Championship"
    };
}

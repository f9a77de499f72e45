/*
 * Holds shared online-match state. A server script callback turns the server's opponent result
 * into NextOpponent, marks the fetch finished and dispatches OnOpponentTeamLoadedSignal.
 * UseNextOpponent then promotes it to CurrentOpponent, which the opponent card setup reads. A null
 * result or null FunctionResult requests the opponent again instead of parsing. AI difficulty
 * values start with the defaults here, and OnAISettingsReceived replaces all of them at once.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;
using UnityEngine;
using Json = PlayFab.Json.JsonWrapper;

public static class MultiplayerData
{
	/// <summary>
	/// GetOpponentCardSetupForMatch reads CurrentOpponent, so call this after the opponent-loaded
	/// signal and before building the match setup.
	/// </summary>
	public static void UseNextOpponent()
	{
		CurrentOpponent = NextOpponent;
	}

	public static void OnOpponentTeamReceivedCallback(ExecuteCloudScriptResult result)
	{
		// An empty response restarts the fetch, and the loaded flag and progress update below run
		// only when a result arrives.
		if (result == null || result.FunctionResult == null)
			DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.GetOpponentTeam();
		else
		{
			// The flag is set before parsing so that listeners of the loaded signal already see
			// which kind of match was fetched.
			IsTournament = false;
			OnOpponentTeamReceived(result);
			DorlaVia.Server.Playfab.PlayfabManager.bOpponentLoaded = true;
			DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.UpdateLoadingProgress();
		}
	}

	public static void OnTournamentOpponentReceivedCallback(ExecuteCloudScriptResult result)
	{
		if (result == null || result.FunctionResult == null)
			DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.GetTournamentOpponent();
		else
		{
			// Unlike the regular path, this does not set bOpponentLoaded or advance loading
			// progress.
			IsTournament = true;
			OnOpponentTeamReceived(result);
		}
	}

	private static void OnOpponentTeamReceived(ExecuteCloudScriptResult result)
	{
		var res = (PlayFab.Json.JsonObject)result.FunctionResult;
		
		// The JSON object is turned into text and back to map it onto the typed OpponentTeamData,
		// and the raw res is kept for the clan lookup below.
		var serialized = Json.SerializeObject(res);
		var serverResult = Json.DeserializeObject<OpponentTeamData>(serialized);

		NextOpponent = new OpponentData
		{
			PlayfabID = serverResult.PlayFabId,
			Name      = serverResult.Name,
			Character = serverResult.Character,
			MPPoints  = serverResult.MPPoints,
			Country = serverResult.Country,
            XP = serverResult.XP
		};

        // Clan fields are filled only when all four keys are present. A null ID becomes an empty
        // string, and an empty ID leaves name, badge and owner unset. For example, ID "" with Name
        // "X" gives ClanID "" and no ClanName.
        if (res != null && res.ContainsKey("opponentClan"))
        {
            var opponentClan = res["opponentClan"] as PlayFab.Json.JsonObject;
            if (opponentClan != null && opponentClan.ContainsKey("ID") && opponentClan.ContainsKey("Name") && opponentClan.ContainsKey("Flag")  && opponentClan.ContainsKey("Owner") )
            {
                NextOpponent.ClanID = opponentClan["ID"] as string;
                if (NextOpponent.ClanID == null)
                {
                    NextOpponent.ClanID = string.Empty;
                }
                else if (NextOpponent.ClanID != string.Empty)
                {
                    NextOpponent.ClanName =  opponentClan["Name"] as string;
                    // Convert.ToInt32 accepts any boxed numeric type and rounds a fractional
                    // value, but a non-numeric string throws.
                    NextOpponent.ClanBadgeHash = Convert.ToInt32(opponentClan["Flag"]);
                    NextOpponent.ClanOwner = opponentClan["Owner"] as string;
                }
            }
        }

		// This is cleared before the dispatch so that signal listeners see the fetch as finished.
		IsCurrentlyGettingOpponent = false;
		OnOpponentTeamLoadedSignal.Dispatch();
	}

	private static Signal _onOpponentTeamLoadedSignal = new Signal();	
	public  static Signal OnOpponentTeamLoadedSignal 
	{ get { return _onOpponentTeamLoadedSignal; } }

	public static string PlayerName = "Unnamed";
	public static string PlayerCountry = "Undefined";
	
	public static bool IsTournament = false;
	
	public static bool IsCurrentlyGettingOpponent;

	public static OpponentData CurrentOpponent;
	public static OpponentData NextOpponent;

	private static float aiBaseDiff = 0.5f;
	private static float aiMinMaxDiff = 0.3f;
	private static int   aiCrownThreshold = 500;
	private static float aiMax = 1f;

	public static float AIBaseDiff        { get { return aiBaseDiff; } }
	public static float AIMinMaxDiff      { get { return aiMinMaxDiff; } }
	public static int   AICrownThreshold  { get { return aiCrownThreshold; } }
	public static float AIMax  { get { return aiMax; } }

	/// <summary>
	/// Every value is replaced. Leaving out maxAI sets AIMax to 0 rather than back to its default
	/// of 1.
	/// </summary>
	public static void OnAISettingsReceived(float baseDiff, float minMaxDiff, int crownThreshold,float maxAI = 0)
	{
		aiBaseDiff       = baseDiff;
		aiMinMaxDiff     = minMaxDiff;
		aiCrownThreshold = crownThreshold;
		aiMax            = maxAI;
	}
	
	public static LevelCardSetup GetPlayerCardSetupForMatch()
	{
		return new LevelCardSetup()
		{
			CharacterSettings = GlobalData.CampaignGlobalData
				.SelectedCharacter.WithLvls(),
		};
	}

	private const float bossSize = 1.3f;
	
	/// <summary>
	/// A Boss opponent is drawn at 1.3 size and every other type at 1. CurrentOpponent must already
	/// be set by UseNextOpponent.
	/// </summary>
	public static LevelCardSetup GetOpponentCardSetupForMatch()
	{
		return new LevelCardSetup()
		{
			CharacterSettings = CurrentOpponent.Character,
			Size = CurrentOpponent.Type == OpponentType.Boss ? bossSize : 1,
		};
	}
}

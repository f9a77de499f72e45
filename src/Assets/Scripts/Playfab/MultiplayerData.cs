using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Guns;
using Assets.Scripts.Objects.LeveledCards.Passives;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Utils.ModifiableValues;
using DorlaVia;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.Json;
using PlayFab.ClientModels;
using System;
using Assets.Scripts.Data;
using strange.extensions.signal.impl;
using DorlaVia.Server.Analytics;
using DorlaVia.Data;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// Static store for the player's name and country, the opponent pair and AI difficulty.
    /// NextOpponent is filled from the server; CurrentOpponent is what the match reads.
    /// </summary>
    public static class MultiplayerData
    {
        public static Signal OnOpponentTeamLoadedSignal { get { return _onOpponentTeamLoadedSignal; } }

        public static bool IsCurrentlyGettingOpponent;

        public static string PlayerName = "Unnamed";
        public static string PlayerCountry = "Undefined";

        public static OpponentData CurrentOpponent;
        public static OpponentData NextOpponent;

        public static bool IsTournament = false;

        private static Signal _onOpponentTeamLoadedSignal = new Signal();

        /// <summary>
        /// These defaults stay in use until OnAISettingsReceived overwrites them.
        /// </summary>
        public static float AIBaseDiff { get { return aiBaseDiff; } }
        private static float aiBaseDiff = 0.5f;

        public static float AIMinMaxDiff { get { return aiMinMaxDiff; } }
        private static float aiMinMaxDiff = 0.3f;

        public static int AICrownThreshold { get { return aiCrownThreshold; } }
        private static int aiCrownThreshold = 500;

        public static float AIMax { get { return aiMax; } }
        private static float aiMax = 1f;

        private const float bossSize = 1.3f;

        /// <summary>
        /// Call this before building the match, so GetOpponentCardSetupForMatch reads the newly
        /// received opponent.
        /// </summary>
        public static void UseNextOpponent()
        {
            CurrentOpponent = NextOpponent;
        }

        //Triggers when a legit opponent is received
        public static void OnOpponentTeamReceivedCallback(JsonObject result)
        {
            // A null reply asks the server again straight away. There is no attempt count here.
            if (result == null)
            {
                Singleton<PlayfabManager>.Instance.GetOpponentTeam();
                return;
            }

            IsTournament = false;
            OnOpponentTeamReceived(result);

            PlayfabManager.bOpponentLoaded = true;
            Singleton<PlayfabManager>.Instance.UpdateLoadingProgress();
        }

        /// <summary>
        /// Unlike the regular path, this neither sets bOpponentLoaded nor updates the loading
        /// progress.
        /// </summary>
        public static void OnTournamentOpponentReceivedCallback(ExecuteCloudScriptResult result)
        {
            if (result == null || result.FunctionResult == null)
            {
                Singleton<PlayfabManager>.Instance.GetTournamentOpponent();
                return;
            }
            IsTournament = true;
            OnOpponentTeamReceived((result.FunctionResult) as JsonObject);
        }


        private static void OnOpponentTeamReceived(JsonObject result)
        {
            var resultObject = result;
            // Serializing and deserializing maps the loose JsonObject onto OpponentTeamData.
            var json = JsonWrapper.SerializeObject(resultObject);
            var data = JsonWrapper.DeserializeObject<OpponentTeamData>(json);

            NextOpponent = new OpponentData()
            {
                PlayfabID = data.PlayFabId,
                Name = data.Name,
                Character = data.Character,
                MPPoints = data.MPPoints,
                Country = data.Country,
                XP = data.XP
            };
            if (resultObject != null)
            {
                if (resultObject.ContainsKey("opponentClan"))
                {
                    var clanData = resultObject["opponentClan"] as JsonObject;
                    if (clanData != null)
                    {
                        // A clan is read only when all four keys exist. A null ID is stored as
                        // empty, and an empty ID leaves name, badge and owner unset.
                        if (clanData.ContainsKey("ID") && clanData.ContainsKey("Name") && clanData.ContainsKey("Flag") && clanData.ContainsKey("Owner"))
                        {
                            NextOpponent.ClanID = clanData["ID"] as string;
                            if (NextOpponent.ClanID == null)
                                NextOpponent.ClanID = string.Empty;
                            else if (NextOpponent.ClanID != string.Empty)
                            {
                                NextOpponent.ClanName = clanData["Name"] as string;
                                NextOpponent.ClanBadgeHash = Convert.ToInt32(clanData["Flag"]);
                                NextOpponent.ClanOwner = clanData["Owner"] as string;
                            }
                        }
                    }
                }
            }

            // Cleared before dispatch, so listeners already see the fetch as finished.
            IsCurrentlyGettingOpponent = false;

            OnOpponentTeamLoadedSignal.Dispatch();

        }



        /// <summary>
        /// Leaving out maxAI sets AIMax to 0, not to the initial 1.
        /// </summary>
        public static void OnAISettingsReceived(float baseDiff, float minMaxDiff, int crownThreshold, float maxAI = 0f)
        {
            aiBaseDiff = baseDiff;
            aiMinMaxDiff = minMaxDiff;
            aiCrownThreshold = crownThreshold;
            aiMax = maxAI;
        }


        public static LevelCardSetup GetPlayerCardSetupForMatch()
        {
            return new LevelCardSetup()
            {
                CharacterSettings = CampaignGlobalData.SelectedCharacter.WithLvls(),
            };
        }

        /// <summary>
        /// Boss opponents are scaled by bossSize (1.3); all others use 1.
        /// </summary>
        public static LevelCardSetup GetOpponentCardSetupForMatch()
        {
            return new LevelCardSetup()
            {
                CharacterSettings = CurrentOpponent.Character,
                Size = (CurrentOpponent.Type == OpponentType.Boss) ? bossSize : 1f,
            };
        }

    }
}

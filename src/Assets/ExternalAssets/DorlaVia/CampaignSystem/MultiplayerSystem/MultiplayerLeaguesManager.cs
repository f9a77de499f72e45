/*
 * A single scene-wide object that turns a chosen league and arena into the settings for a match
 * against an AI-driven opponent. The Instance getter finds or creates the object and keeps it
 * across scene loads until it is destroyed; after that it returns null.
 * GetMultiplayerLevelSettings takes the next opponent from MultiplayerData. It combines the
 * league's graphics, the arena's power-ups and time, both players' cards and the AI brain. The
 * tutorial path builds a reduced set from the first league, and the base start methods pass the
 * result to the level screen.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.AI;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using System;
using UnityEngine;
using Assets.Scripts.SoccerMatchManager;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [Serializable]
    public class MultiplayerLeaguesManager : BaseMultiplayerLeaguesManager
    {
        #region VARIABLES
        private static MultiplayerLeaguesManager _instance;
        private static bool _applicationIsQuitting;
        private static readonly object _lock = new object();

        protected MultiplayerLeaguesManager()
        {
            //no instances externally
        }

        public static MultiplayerLeaguesManager Instance
        {
            get
            {
                // Once OnDestroy has set the quitting flag, the getter returns null and never
                // recreates the object.
                if (_applicationIsQuitting)
                {
                    Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(MultiplayerLeaguesManager).Name);
                    return null;
                }

                // The lock serializes the find-or-create step, so two callers cannot both create
                // an instance.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        //Instance is not assigned
                        _instance = (MultiplayerLeaguesManager)FindObjectOfType(typeof(MultiplayerLeaguesManager));
                        // When duplicates are present, the first one found is returned without
                        // being renamed or kept across scene loads.
                        if (FindObjectsOfType(typeof(MultiplayerLeaguesManager)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong" +
                                           " - there should never be more than 1 singleton!" +
                                           " Reopenning the scene might fix it.");
                            return _instance;
                        }

                        // With no instance in the scene, a new GameObject carries one and survives
                        // scene loads.
                        if (_instance == null)
                        {
                            //Singleton object doesn't exist in scene
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<MultiplayerLeaguesManager>();
                            singleton.name = "(singleton) " + typeof(MultiplayerLeaguesManager).Name;

                            DontDestroyOnLoad(_instance.gameObject);
                        }
                        else
                        {
                            //Singleton object exists in scene
                            if (!_instance.gameObject.name.Contains("(singleton)")) _instance.gameObject.name = string.Concat("(singleton)", " ", _instance.gameObject.name);
                            DontDestroyOnLoad(_instance.gameObject);
                        }
                    }
                    return _instance;
                }
            }
        }
        #endregion

        #region LOGIC

        public override ICampaignLevelSettings GetMultiplayerLevelSettings(string seasonID, string matchID)
        {
            // If either ID fails to resolve, this returns null before any opponent is consumed.
            var seasonSO = (MultiplayerLeague)GetSeason(seasonID);
            if (seasonSO == null)
                return null;
            var matchSO = (MultiplayerArena)seasonSO.GetSeasonMatch(matchID);
            if (matchSO == null)
                return null;

            // From here on the next opponent is taken on every call, including calls that then
            // return null for a missing card.
            MultiplayerData.UseNextOpponent();
            if (MultiplayerData.CurrentOpponent == null)
            {
                Debug.LogError("Multiplayer.CurrentOpponent == null");
                return null;
            }

            var lvlSettings = new MultiplayerLevelSettings();
            lvlSettings.GraphicPreset = seasonSO.GraphicPreset;
            // The arena's own power-up preset wins, and the league default is used when it is
            // null.
            lvlSettings.PowerUpPreset = matchSO.PowerUpPreset ?? seasonSO.DefaultPowerUpPreset;
            lvlSettings.MatchTime = matchSO.MatchTime;

            lvlSettings.PlayerCard = MultiplayerData.GetPlayerCardSetupForMatch();
            lvlSettings.OpponentCard = MultiplayerData.GetOpponentCardSetupForMatch();

            if (lvlSettings.OpponentCard == null)
            {
                Debug.LogError("Loaded opponent with no card!");
                return null;
            }
            // Card levels below 1 are raised to 1, so a level-0 card plays as level 1.
            if (lvlSettings.PlayerCard.CharacterSettings.CardLvl < 1)
                lvlSettings.PlayerCard.CharacterSettings.CardLvl = 1;
            if (lvlSettings.OpponentCard.CharacterSettings.CardLvl < 1)
                lvlSettings.OpponentCard.CharacterSettings.CardLvl = 1;

            lvlSettings.OpponentBrain = AIManager.Instance.OpponentAIBrain;
            // The opponent's nerf multiplier is looked up from the player's total wins.
            lvlSettings.OpponentNerfMult = OnboardingPlayfab.Instance.Settings.GetNerfMult(GlobalData.StatsData.MatchesWonTotal);

            lvlSettings.PlayerControlType = PlayerControlType.Channel1;
            lvlSettings.OpponentControlType = PlayerControlType.AI;
            lvlSettings.MaxActivePowerUps = matchSO.MaxPowerUps;

            var amplitude = (float)global::DorlaVia.Utils.Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.Crowns / MultiplayerData.AICrownThreshold;
            float baseDifficulty = Mathf.Lerp(MultiplayerData.AIBaseDiff, MultiplayerData.AIMax, amplitude);

            // Recording the IDs lets StartMatch store them as the last played season and match.
            lvlSettings.SeasonID = seasonID;
            lvlSettings.MatchID = matchID;

            return lvlSettings;
        }

        public MultiplayerLevelSettings GetTutorialLevelSettings()
        {
            // Like the league path, this consumes the next opponent. It skips the arena lookups,
            // the card-level floor, match time, power-ups and nerf, and leaves SeasonID and
            // MatchID as the settings class starts them.
            MultiplayerData.UseNextOpponent();
            var lvlSettings = new MultiplayerLevelSettings();
            lvlSettings.PlayerCard = MultiplayerData.GetPlayerCardSetupForMatch();
            lvlSettings.OpponentCard = MultiplayerData.GetOpponentCardSetupForMatch();
            if (lvlSettings.OpponentCard == null)
            {
                Debug.LogError("Loaded opponent with no card!");
                return null;
            }

            lvlSettings.OpponentBrain = AIManager.Instance.OpponentAIBrain;

            lvlSettings.PlayerControlType = PlayerControlType.Channel1;
            lvlSettings.OpponentControlType = PlayerControlType.AI;

            // Graphics always come from the first season, cast to a league.
            var firstSeason = (MultiplayerLeague)GetFirstSeason();
            lvlSettings.GraphicPreset = firstSeason.GraphicPreset;
            lvlSettings.IsTutorial = true;

            return lvlSettings;
        }

        /// <summary>
        /// This boots up the tutorial matchup
        /// </summary>
        public bool StartTutorialMatch()
        {
            // Null settings make StartMatch return false without changing the screen.
            MultiplayerLevelSettings lvlSettings = GetTutorialLevelSettings();
            return StartMatch(lvlSettings);
        }
        #endregion

        #region SIGNAL HANDLERS
        protected override void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            base.OnCampaignGlobalChange(season, changeType);
        }
        #endregion

        #region Analytics
        private void SendPlayerStats(string unlockedCampaignID)
        {
        }
        #endregion

        public void OnDestroy()
        {
            // Sets the static flag, so after this object is destroyed Instance returns null for
            // the rest of the run.
            _applicationIsQuitting = true;
        }

        protected virtual void Awake()
        {
            // Calling the getter here registers this object as the instance and keeps it across
            // scene loads, or returns the earlier one if it was already set.
            _instance = Instance;
        }
    }
}

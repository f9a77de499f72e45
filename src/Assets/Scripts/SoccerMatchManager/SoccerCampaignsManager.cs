/*
 * Builds the settings for each campaign match and holds the campaign's tuning: selected
 * difficulty, difficulty multipliers, reward star thresholds and background sprites.
 * GetCampaignLevelSettings finds a season and match by ID and joins the player's card setup with
 * the match's first opponent into settings for a match against the AI. The selected difficulty
 * lives in CampaignGlobalData, so every change is saved and then announced through a signal. The
 * component is reached through a singleton that is found or created on first use, survives scene
 * loads and returns null once any instance has been destroyed.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Data.Character;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Assertions;


namespace Assets.Scripts.SoccerMatchManager
{
    #region Campaign related objects
    /// <summary>
    /// Struct for storing the information about each background belonging to the campaign mode
    /// </summary>
    [System.Serializable]
    public class CampaignBackgroundDefinition
    {
        /// <summary>
        /// ID of the background
        /// </summary>
        public CampaignBackgroundID ID;
        /// <summary>
        /// Sprite containing world at the current level
        /// </summary>
        public Sprite BackgroundSprite;
    }
    #endregion Campaign related objects


    /// <summary>
    /// Campaigns manager is an "overseer" executable unlocking seasons, seasons unlock levels, and levels every once in a while grant a reward.
    /// </summary>
    [System.Serializable]
    public class SoccerCampaignsManager : BaseSoccerCampaignsManager
    {
        /// <summary>
        /// Dictionary containing all campaign backgrounds
        /// </summary>
        public Dictionary<CampaignBackgroundID, Sprite> CampaignBackgrounds;
        /// <summary>
        /// Stars required for each difficulty
        /// </summary>
        public int[] DifficultyUnlockTotalStars;
        /// <summary>
        /// Multiplier for each difficulty index, read through GetDifficultyMod, which clamps the
        /// index into range.
        /// </summary>
        public float[] DifficultyMod;
        
        /// <summary>
        /// Stars needed for each reward slot, the same at every difficulty. GetRewardStarReq clamps
        /// the slot index, so any slot past the end uses the last value; with the defaults, slot 7
        /// needs 15.
        /// </summary>
        [SerializeField]
        private int[] _rewardStarReqs = { 5, 10, 15 };

        /// <summary>
        /// Important data for campaign backgrounds
        /// </summary>
        [SerializeField]
        private CampaignBackgroundDefinition[] CampaignBackgroundDefinitions;

        public MultiReward RepeatReward;

        /// <summary>
        /// Signal fired when current difficulty selected changes
        /// </summary>
        private readonly Signal<int> _onSelectedDifficultyChanged = new Signal<int>();

        protected SoccerCampaignsManager()
        {
        }

        /// <summary>
        /// Selected difficulty
        /// </summary>
        public int CurrentDifficulty
        {
            get { return CampaignGlobalData.CurrentDifficulty; }
            // Only a real change has any effect. HighestDifficultySeen only ever rises: with
            // current 1 and highest 2, setting 3 raises both to 3, while setting 0 afterwards
            // leaves the highest at 3. Saving comes before the dispatch, so listeners see the
            // stored state.
            set
            {
                if (value != CampaignGlobalData.CurrentDifficulty)
                {
                    CampaignGlobalData.CurrentDifficulty = value;

                    if (value > CampaignGlobalData.HighestDifficultySeen)
                    {
                        CampaignGlobalData.HighestDifficultySeen = value;
                    }

                    CampaignGlobalData.Save();

                    _onSelectedDifficultyChanged.Dispatch(value);
                }
            }
        }

        /// <summary>
        /// Signal fired when difficulty changes
        /// </summary>
        public Signal<int> OnSelectedDifficultyChanged
        {
            get { return _onSelectedDifficultyChanged; }
        }

        /// <summary>
        /// The base links are set up first. Each season is then cast to SoccerSeason, which throws
        /// InvalidCastException for any other season type, and linked back to this manager for its
        /// difficulty requirements.
        /// </summary>
        public override void InitializeLinks()
        {
            base.InitializeLinks();

            for (int i = 0; i < Seasons.Count; i++)
            {
                ((SoccerSeason)Seasons[i]).LinkDifficultyRequirementObjects(this);
            }
        }

        /// <summary>
        /// Returns null when either the season ID or the match ID is unknown.
        /// </summary>
        public override ICampaignLevelSettings GetCampaignLevelSettings(string seasonID, string matchID)
        {
            var season = (SoccerSeason)GetSeason(seasonID);
            if (season == null)
            {
                return null;
            }

            SoccerMatch match = (SoccerMatch)season.GetSeasonMatch(matchID);
            if (match == null)
            {
                return null;
            }

            // The player's card setup comes from MultiplayerData, not from the season.
            CampaignLevelSettings result = new CampaignLevelSettings();
            result.MatchStarsPreset = season.MatchStarsPreset;
            result.PlayerCard = GetPlayerCardSetupsForMatch();
            
            // Only the first opponent card is used, so a match with no opponent cards throws here.
            CampaignOpponent opponent = match.OpponentCards[0];

            result.OpponentName = match.OpponentName;

            // The opponent is described only by its card ID and base level.
            result.OpponentCard = new LevelCardSetup()
            {
                CharacterSettings = new CharacterSettingsWithLvls
                {
                    CardID = opponent.ID,
                    CardLvl = opponent.BaseLevel
                }
            };


            // Stars already earned at the selected difficulty. The player controls Channel1
            // against the AI's brain, and the energy price comes from loaded application data;
            // the length and power-ups are the match's and its season's.
            result.UnlockedStars = match.GetNumberOfUnlockedStarsAtCurrentDifficulty();
            result.OpponentControlType = PlayerControlType.AI;
            result.PlayerControlType = PlayerControlType.Channel1;
            result.EnergyCost = ApplicationDataLoaded.MatchEnergyPriceCmp;
            result.OpponentBrain = Assets.Scripts.AI.AIManager.Instance.OpponentAIBrain;
            result.MatchTime = match.MatchTime;
            result.MaxActivePowerUps = match.MaxPowerUps;
            result.PowerUpPreset = season.DefaultPowerUpPreset;

            result.LevelNumber = match.LevelNumber;
            result.SeasonID = seasonID;
            result.MatchID = matchID;

            return result;
        }

        /// <summary>
        /// Returns 1.0 when no multipliers are set. Otherwise the index is clamped, so with {1,
        /// 1.5, 2} difficulty 5 gives 2 and difficulty -1 gives 1.
        /// </summary>
        public float GetDifficultyMod(int difficulty)
        {
            if (this.DifficultyMod == null || this.DifficultyMod.Length < 1)
            {
                return 1.0f;
            }

            return this.DifficultyMod[Mathf.Clamp(difficulty, 0, this.DifficultyMod.Length - 1)];
        }

        /// <summary>
        /// Grabs the player's card for a match
        /// </summary>
        public LevelCardSetup GetPlayerCardSetupsForMatch()
        {
            return MultiplayerData.GetPlayerCardSetupForMatch();
        }

        /// <summary>
        /// Reset campaign progress
        /// </summary>
        public void ResetProgress()
        {
            // Assumes every season is a SoccerSeason. Each season resets its own progress, and the
            // selected difficulty in CampaignGlobalData is left unchanged.
            foreach (SoccerSeason season in Seasons.Cast<SoccerSeason>())
            {
                season.ResetProgress();
            }
        }

        /// <summary>
        /// Get star requirement for specified reward index and difficulty
        /// </summary>
        public int GetRewardStarReq(int rewardIndex, int difficulty)
        {
            // Exact star requirements for each reward in a currently selected difficulty
            return _rewardStarReqs[Mathf.Clamp(rewardIndex, 0, _rewardStarReqs.Length - 1)];
        }

        /// <summary>
        /// Stores the caller's array itself, so later edits to that array change the requirements.
        /// </summary>
        public void SetRewardStarReqs(int[] reqs)
        {
            _rewardStarReqs = reqs;
        }

        /// <summary>
        /// This method is called every time the campaign state changes. Any time a campaign object unlocks, completes, gets or looses stars or similar.
        /// </summary>
        protected override void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            base.OnCampaignGlobalChange(season, changeType);
        }

        #region Singleton proprties and methods
        /// <summary>
        /// This singleton
        /// </summary>
        private static SoccerCampaignsManager _instance;

        /// <summary>
        /// Destroying any instance sets the static flag, and from then on Instance returns null for
        /// the rest of the run.
        /// </summary>
        public void OnDestroy()
        {
            _applicationIsQuitting = true;
        }

        protected virtual void Awake()
        {
            // Goes through the getter, which finds this or an existing instance in the scene and
            // keeps it across scene loads.
            _instance = Instance;

            CampaignBackgrounds = new Dictionary<CampaignBackgroundID, Sprite>();
            // Background IDs must be unique, since Dictionary.Add throws on a duplicate key.
            foreach (var definition in CampaignBackgroundDefinitions)
            {
                CampaignBackgrounds.Add(definition.ID, definition.BackgroundSprite);
            }
        }

        /// <summary>
        /// This singleton
        /// </summary>
        public static SoccerCampaignsManager Instance
        {
            get
            {
                // Checked before anything is looked up, so no new singleton object is created once
                // the flag is set.
                if (_applicationIsQuitting)
                {
                    Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(SoccerCampaignsManager).Name);
                    return null;
                }

                // use lock statement in order to prevent race condition (in case other thread will create another instance meanwhile)
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        // An instance already in the scene is used first. If more than one exists,
                        // the error is logged and the found one is returned without being kept
                        // across scene loads.
                        _instance = (SoccerCampaignsManager)FindObjectOfType(typeof(SoccerCampaignsManager));

                        if (FindObjectsOfType(typeof(SoccerCampaignsManager)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong - there should never be more than 1 singleton! Reopenning the scene might fix it.");
                            return _instance;
                        }

                        // With none in the scene, a new GameObject carrying this component is
                        // created and kept across scene loads.
                        if (_instance == null)
                        {
                            GameObject singleton = new GameObject { name = "(singleton) " + typeof(SoccerCampaignsManager).Name };
                            _instance = singleton.AddComponent<SoccerCampaignsManager>();
                            DontDestroyOnLoad(_instance.gameObject);
                        }
                        else
                        {
                            // The prefix is added only once, so repeated lookups never stack it.
                            if (!_instance.gameObject.name.Contains("(singleton)"))
                            {
                                _instance.gameObject.name = "(singleton) " + _instance.gameObject.name;
                            }
                            DontDestroyOnLoad(_instance.gameObject);
                        }

                    }

                    return _instance;
                }
            }
        }
        /// <summary>
        /// Shared by every lookup; the quitting flag is static too, so it covers all instances.
        /// </summary>
        private static readonly object _lock = new object();
        private static bool _applicationIsQuitting = false;

        #endregion Singleton proprties and methods
    }
}

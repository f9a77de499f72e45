using Assets.Scripts.AI.Soccer;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Objects.PowerUp;
using Assets.Scripts.Playfab;
using Assets.Scripts.Science;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.SeasonSelectScreen;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.Amplitude;


namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    /// <summary>
    /// Singleton that builds level settings for league matches and the tutorial. The opponent fills
    /// the right side and the player's campaign cards fill the left.
    /// </summary>
    [Serializable]
    public class MultiplayerLeaguesManager : BaseMultiplayerLeaguesManager
    {
        public BaseSoccerBrain OpponentAIBrain;
        public BaseSoccerBrain TutorialAIBrain;

        private static MultiplayerLeaguesManager _instance;

        private static readonly object _lock = new object();

        private static bool _applicationIsQuitting = false;

        protected MultiplayerLeaguesManager() {
        }

        /// <summary>
        /// Destruction of the registered instance sets the static flag. From then on Instance always
        /// returns null.
        /// </summary>
        public void OnDestroy() {
            if (_instance == this)
                _applicationIsQuitting = true;
        }

        protected virtual void Awake()
        {
            // This goes through Instance so that a scene-placed component registers itself and is
            // kept across loads.
            _instance = Instance;
        }
        
        public static MultiplayerLeaguesManager Instance {
            get
            {
                if (_applicationIsQuitting) {
                    Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(MultiplayerLeaguesManager).Name);
                    return null;
                }

                lock (_lock) {
                    if (_instance != null)
                        return _instance;

                    _instance = (MultiplayerLeaguesManager)FindObjectOfType(typeof(MultiplayerLeaguesManager));

                    // With duplicates present, the one found first is returned, and it is neither
                    // renamed nor kept across loads.
                    if (FindObjectsOfType(typeof(MultiplayerLeaguesManager)).Length > 1) {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopenning the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null) {
                        // A component created here has no brains assigned, because they are only
                        // set on scene-placed objects.
                        GameObject singleton = new GameObject();
                        singleton.name = "(singleton) " + typeof(MultiplayerLeaguesManager).Name;
                        _instance = singleton.AddComponent<MultiplayerLeaguesManager>();
                        DontDestroyOnLoad(_instance.gameObject);
                    } else {
                        if (!_instance.gameObject.name.Contains("(singleton)"))
                            _instance.gameObject.name = "(singleton) " + _instance.gameObject.name;
                        DontDestroyOnLoad(_instance.gameObject);
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Returns null when the season, the match, the current opponent or its cards are missing.
        /// A season or match of another type makes the cast throw.
        /// </summary>
        public override ICampaignLevelSettings GetMultiplayerLevelSettings(string seasonID, string matchID)
        {
            var season = (MultiplayerLeague)GetSeason(seasonID);
            if (season == null)
            {
                return null;
            }

            var match = (MultiplayerArena)season.GetSeasonMatch(matchID);
            if (match == null)
            {
                return null;
            }

            //Use what ever comes next.
            MultiplayerData.UseNextOpponent();

            if (MultiplayerData.CurrentOpponent == null)
            {
                Debug.LogError("Multiplayer.CurrentOpponent == null");
                return null;
            }

            // Ordering by a random key shuffles the opponent's cards. Only the first four of the
            // shuffled list take part.
            var opponentSetups = MultiplayerData.CurrentOpponent.Cards.OrderBy(a => UnityEngine.Random.Range(0.0F, 1.0F)).ToList();
            if (opponentSetups == null || opponentSetups.Count < 1)
            {
                Debug.LogError("Loaded opponent with no cards!");
                return null;
            }

            CampaignLevelSettings setting = new CampaignLevelSettings();

            setting.OpponentScale = 1.0F;

            setting.GraphicPreset = season.GraphicPreset;
            setting.PowerUpPreset = match.PowerUpPreset ?? season.DefaultPowerUpPreset;
            setting.MatchTime = match.MatchTime;

            setting.LeftCard1Setup = new LevelCardSetup();
            setting.LeftCard2Setup = new LevelCardSetup();
            setting.LeftCard3Setup = new LevelCardSetup();
            setting.LeftCard4Setup = new LevelCardSetup();

            setting.RightCard1Setup = opponentSetups[0];
            // An opponent with fewer than four cards gets empty setups in the remaining slots. The
            // ID, level and AI loops below also run over these padding setups.
            setting.RightCard2Setup = opponentSetups.Count > 1 ? opponentSetups[1] : new LevelCardSetup();
            setting.RightCard3Setup = opponentSetups.Count > 2 ? opponentSetups[2] : new LevelCardSetup();
            setting.RightCard4Setup = opponentSetups.Count > 3 ? opponentSetups[3] : new LevelCardSetup();

            setting.Opponent1 = setting.RightCard1Setup.CardID;
            setting.Opponent2 = setting.RightCard2Setup.CardID;
            setting.Opponent3 = setting.RightCard3Setup.CardID;
            setting.Opponent4 = setting.RightCard4Setup.CardID;

            setting.Level1 = setting.RightCard1Setup.Level;
            setting.Level2 = setting.RightCard2Setup.Level;
            setting.Level3 = setting.RightCard3Setup.Level;
            setting.Level4 = setting.RightCard4Setup.Level;

            setting.RightCard1Setup.MainBrain = OpponentAIBrain;
            setting.RightCard2Setup.MainBrain = OpponentAIBrain;
            setting.RightCard3Setup.MainBrain = OpponentAIBrain;
            setting.RightCard4Setup.MainBrain = OpponentAIBrain;

            setting.UnlockedStars = match.GetNumberOfUnlockedStars();
            setting.MaxActivePowerUps = match.MaxPowerUps;
            setting.OpponentShields = match.OpponentShields;

            // Control type and shields are set only on the first card of each side.
            setting.RightCard1Setup.ControlType = PlayerControlType.AI;
            setting.LeftCard1Setup.ControlType = PlayerControlType.Channel1;

            // The player's shields come from currency, while the opponent's are a fixed preset.
            // Both are capped at the match's OpponentShields.
            setting.LeftCard1Setup.ShieldProviderType = ShieldDataProvider.ProviderType.Currency;
            setting.LeftCard1Setup.ShieldPresetValue = match.OpponentShields;
            setting.LeftCard1Setup.MaxShields = match.OpponentShields;

            setting.RightCard1Setup.ShieldProviderType = ShieldDataProvider.ProviderType.PresetValue;
            setting.RightCard1Setup.ShieldPresetValue = match.OpponentShields;
            setting.RightCard1Setup.MaxShields = match.OpponentShields;

            setting.BrankaHeight = 0.45F;

            // The float casts keep the ratio fractional. For example, 300 crowns against a
            // threshold of 600 gives 0.5, which selects the eased path. A zero threshold gives
            // infinity, or NaN when crowns are also zero, and both fail the < 1 check and take the
            // normal path.
            float val = (float)PlayfabManager.Instance.Crowns / (float)MultiplayerData.AICrownThreshold;
            if (val < 1.0f)
            {
                //Check if we are really close to the threshold, in which case we should ease him into it.
                var weight = Mathf.Lerp(MultiplayerData.AIBaseDiff, 1.0F, val);

                foreach (LevelCardSetup card in new List<LevelCardSetup> { setting.RightCard1Setup, setting.RightCard2Setup, setting.RightCard3Setup, setting.RightCard4Setup })
                {
                    // This path overwrites the preset's min and max. The other path adds to
                    // whatever the preset already holds.
                    card.AIPreset.MinDynamicMod = weight;
                    card.AIPreset.MaxDynamicMod = weight + MultiplayerData.AIMinMaxDiff;
                }

                Debug.LogWarningFormat("AI MIN MAX lowered to [{0},{1}]", setting.RightCard1Setup.AIPreset.MinDynamicMod, setting.RightCard1Setup.AIPreset.MaxDynamicMod);
            }
            else
            {
                //Now we have go down the normal path.
                int matches = 0;
                // Matches played are capped at MatchThreshold, so the boost stops growing after
                // that many timed matches.
                if(StatsData.TimerMatchesPlayed <= AIPreset.MatchThreshold)
                {
                    matches = StatsData.TimerMatchesPlayed;
                }
                else
                {
                    matches = AIPreset.MatchThreshold;
                }

                foreach (LevelCardSetup card in new List<LevelCardSetup> { setting.RightCard1Setup, setting.RightCard2Setup, setting.RightCard3Setup, setting.RightCard4Setup })
                {
                    // For example, 10 matches with an increment of 2 give 0.2. This is added to
                    // both bounds, so the gap between min and max is kept.
                    var weight = matches * AIPreset.AIBoostIncrement / 100.0F;

                    card.AIPreset.MinDynamicMod += weight;
                    card.AIPreset.MaxDynamicMod += weight;
                }
            }

            setting.LevelNumber = match.LevelNumber;
            setting.SeasonID = seasonID;
            setting.MatchID = matchID;

            setting.LevelObjects = match.LevelObjects;

            // This must run after the four left setups are created, because it writes into them.
            UpdatePlayerCardSettings(setting);

            return setting;
        }

        public CampaignLevelSettings GetTutorialLevelSettings()
        {
            //Use what ever comes next.
            MultiplayerData.UseNextOpponent();

            CampaignLevelSettings setting = new CampaignLevelSettings();

            setting.LeftCard1Setup = new LevelCardSetup();
            setting.LeftCard2Setup = new LevelCardSetup();
            setting.LeftCard3Setup = new LevelCardSetup();
            setting.LeftCard4Setup = new LevelCardSetup();

            UpdatePlayerCardSettings(setting);

            setting.OpponentScale = 1.0F;

            // The tutorial uses only the opponent's first card, unshuffled, with no shields. The
            // other slots stay empty.
            setting.RightCard1Setup = new LevelCardSetup
            {
                Level = MultiplayerData.CurrentOpponent.Cards[0].Level,
                CardID = MultiplayerData.CurrentOpponent.Cards[0].CardID,
                OriginalQuality = 10,
                ControlType = PlayerControlType.AI,
                ShieldProviderType = ShieldDataProvider.ProviderType.PresetValue,
                ShieldPresetValue = 0,
                MaxShields = 0,
            };
            setting.RightCard2Setup = new LevelCardSetup();
            setting.RightCard3Setup = new LevelCardSetup();
            setting.RightCard4Setup = new LevelCardSetup();

            setting.Opponent1 = setting.RightCard1Setup.CardID;
            setting.Opponent2 = setting.RightCard2Setup.CardID;
            setting.Opponent3 = setting.RightCard3Setup.CardID;
            setting.Opponent4 = setting.RightCard4Setup.CardID;

            setting.RightCard1Setup.MainBrain = TutorialAIBrain;
            setting.RightCard2Setup.MainBrain = TutorialAIBrain;
            setting.RightCard3Setup.MainBrain = TutorialAIBrain;
            setting.RightCard4Setup.MainBrain = TutorialAIBrain;

            setting.Level1 = setting.RightCard1Setup.Level;
            setting.Level2 = setting.RightCard2Setup.Level;
            setting.Level3 = setting.RightCard3Setup.Level;
            setting.Level4 = setting.RightCard4Setup.Level;

            // The tutorial is a 15-second match with no power-ups and no shields on either side.
            setting.MatchTime = 15;
            setting.MaxActivePowerUps = 0;
            setting.OpponentShields = 0;
            setting.LeftCard1Setup.ControlType = PlayerControlType.Channel1;
            setting.LeftCard1Setup.ShieldProviderType = ShieldDataProvider.ProviderType.Currency;
            setting.LeftCard1Setup.ShieldPresetValue = 0;
            setting.LeftCard1Setup.MaxShields = 0;

            setting.RightCard1Setup.ShieldProviderType = ShieldDataProvider.ProviderType.PresetValue;
            setting.RightCard1Setup.ShieldPresetValue = 0;
            setting.RightCard1Setup.MaxShields = 0;

            setting.BrankaHeight = 1.0F;
            setting.IsTutorial = true;

            return setting;
        }

        /// <summary>
        /// Update player card levels and IDs to those specified in the global campaign data, shuffled and limited to the number of active team slots.
        /// </summary>
        private void UpdatePlayerCardSettings(LevelSettings settings)
        {
            var playerCardIDs = new List<CardID>
            {
                CampaignGlobalData.AttackerEnumID,
                CampaignGlobalData.MidfielderEnumID,
                CampaignGlobalData.DefenderEnumID,
                CampaignGlobalData.GoalKeeperEnumID,
                CampaignGlobalData.AltAttackerEnumID,
                CampaignGlobalData.AltMidfielderEnumID,
                CampaignGlobalData.AltDefenderEnumID,
                CampaignGlobalData.AltGoalKeeperEnumID
            };

            // Undefined IDs are dropped before the shuffle, so unset alternates never take a team
            // slot. The shuffle followed by the cut picks a random subset.
            var playerCards = playerCardIDs.Where(id => id != CardID.Undefined).OrderBy(c => UnityEngine.Random.Range(0.0F, 1.0F)).ToList();

            int teamSize = CardUpgradeConstants.ActivePlayersSlots(PlayfabManager.Instance.Player.Level);
            if (playerCards.Count > teamSize)
            {
                playerCards.RemoveRange(teamSize, playerCards.Count - teamSize);
            }

            // There are only four left setups, so at most four cards may remain after the cut.
            // Left slots beyond the card count keep whatever they already held.
            var cardSetups = new LevelCardSetup[] { settings.LeftCard1Setup, settings.LeftCard2Setup, settings.LeftCard3Setup, settings.LeftCard4Setup };

            for (var i = 0; i < playerCards.Count; i++)
            {
                var id = playerCards[i];
                var setup = cardSetups[i];

                setup.CardID = id;
                var data = CardData.GetCachedCardData(id);
                if (data != null)
                {
                    // When no cached data exists, the setup keeps its previous level.
                    setup.Level = data.Level;
                }
            }
        }

        protected override void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            base.OnCampaignGlobalChange(season, changeType);
        }

        private void SendPlayerStats(string unlockedCampaignID)
        {
        }
    }
}

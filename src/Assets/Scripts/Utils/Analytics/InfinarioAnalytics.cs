using System.Collections.Generic;

using Assets.Scripts.Core;
using DorlaVia.Utils;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Playfab;

using UnityEngine;

namespace Assets.Scripts.Utils.Analytics {
	public class InfinarioAnalytics : MonoBehaviour
    {
        #region MonoBehaviour methods

        /// <summary>
        /// Set in the inspector. Only the first instance to start passes it to Infinario.
        /// </summary>
        [SerializeField]
        private string _projectToken;

        /// <summary>
        /// Static, so it is shared by every instance and survives a new component starting. It
        /// stays null until the first Start, and every tracker checks for that.
        /// </summary>
        private static Infinario.Infinario _infinario;

        /// <summary>
        /// Null until the first sync. It is the gate that GetUpdatedMainInfo checks.
        /// </summary>
        private static Dictionary<string, object> _baseInfo;

        public static InfinarioAnalytics Instance { get; private set; }

        private void Start()
        {
            // The most recently started component replaces any earlier one here.
            Instance = this;

            // Infinario is initialized only once. A later instance's project token is ignored.
            if (_infinario == null) {
                _infinario = Infinario.Infinario.GetInstance();
                // The game version is passed once at initialization and again in every event's
                // base info.
                _infinario.Initialize(_projectToken, Game.Version.GetString());
            }

            // If the sync finished before this component started, the signal has already fired, so
            // tracking starts right away instead of waiting.
            if (Singleton<PlayfabManager>.Instance.FirstSyncDone) {
                StartTracking();
            } else {
                // The listener is not removed after it fires. Each firing while subscribed reruns
                // StartTracking, which rebuilds the base info and sends Identify and the session
                // start again.
                Singleton<PlayfabManager>.Instance.SignalOnDataSyncDone.AddListener(OnSyncDone);
            }
        }

        /// <summary>
        /// pauseStatus is true when the app goes to the background and false when it returns. The
        /// guard covers a pause before Infinario is created.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (_infinario != null) {
                _infinario.SessionStatus(pauseStatus);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// These strings are the event names the tracking service receives. Changing one starts a
        /// new event type there.
        /// </summary>
        private const string first_run = "first_run";
        private const string match_start = "match_start";
        private const string match_end = "match_end";
        private const string revive = "revive";
        private const string reward = "reward";
        private const string real_payment = "real_payment";
        private const string virtual_payment = "virtual_payment";
        private const string chest_interaction = "chest_interaction";

        private const string video_ad_clicked = "video_ad_clicked";
        private const string video_ad_watched = "video_ad_watched";
        private const string interstitial_static = "interstitial_static";
        private const string tutorial_start = "tutorial_start";
        private const string tutorial_skip = "tutorial_skip";
        private const string tutorial_step = "tutorial_step";

        private const string hero_upgrade = "hero_upgrade";
        private const string league_promote = "league_promote";
        private const string league_demote = "league_demote";

        private const string offer_view = "offer_view";
        private const string offer_click = "offer_click";

        private const string rank_up = "rank_up";
        private const string rating_prompt = "rating_prompt";
        private const string roster_change = "roster_change";

        /// <summary>
        /// Silently drops the event when Infinario was never created.
        /// </summary>
        private static void InternalTrack(string type, Dictionary<string, object> properties)
        {
            if (_infinario != null) {
                _infinario.Track(type, properties);
            }
        }

        #endregion

        /// <summary>
        /// Built once per StartTracking call. Player name, session number and device details are
        /// snapshots and stay the same in later events until StartTracking runs again.
        /// processorFrequency is in MHz and systemMemorySize in MB.
        /// </summary>
        private static Dictionary<string, object> InitializeBaseInfo()
        {
            Dictionary<string, object> info = new Dictionary<string, object> {
                { "player_name", Singleton<PlayfabManager>.Instance.PlayerName },
                { "game_version", Game.Version.GetString() },
                { "session_number", ApplicationData.AppOpenCount },
                { "os_info", SystemInfo.operatingSystem },
                { "CPU", SystemInfo.processorFrequency},
                { "RAM", SystemInfo.systemMemorySize},
                { "Cores", SystemInfo.processorCount}
            };
            return info;
        }

        /// <summary>
        /// Returns a new copy of the base info plus live balances and stats on every call, so no
        /// event sees keys from another. It returns null until Infinario exists and StartTracking
        /// has built the base info. Every public tracker treats null as "drop this event", so
        /// events before the first sync are lost rather than queued.
        /// </summary>
        private static Dictionary<string, object> GetUpdatedMainInfo()
        {
            if (_infinario == null) {
                return null;
            }

            // Logged on every dropped call, so a tracker fired early in each match or menu repeats
            // this error until the first sync.
            if (_baseInfo == null) {
                Debug.LogError("[InfinarioAnalytics] You are trying to get Main Info dictionary before the player logs into playfab!");
                return null;
            }

            // The collection initializer calls Add, which throws ArgumentException on a key that
            // is already present. Keys added here and by each event method must never repeat a
            // base info key, or the event method throws instead of tracking.
            Dictionary<string, object> info = new Dictionary<string, object>(_baseInfo) {
                { "coins_balance", Currency.Instance.Coins },
                { "diamonds_balance", Currency.Instance.Diamonds },
                { "shields_balance", Currency.Instance.GetCurrency(CurrencyID.Shields) },
                { "games_won", StatsData.MatchesWonTotal },
                { "games_lost", StatsData.MatchesPlayedTotal - StatsData.MatchesWonTotal },
                { "current_xp", Singleton<PlayfabManager>.Instance.Player.XP },
                { "current_rank", Singleton<PlayfabManager>.Instance.PlayerPosition },
                { "current_fame", Singleton<PlayfabManager>.Instance.Crowns },
                { "current_league", Singleton<PlayfabManager>.Instance.Player.ActualLeague }
            };
            return info;
        }

        private void OnSyncDone()
        {
            StartTracking();
        }

        /// <summary>
        /// Order matters here. The base info must be assigned before GetUpdatedMainInfo, which
        /// otherwise returns null. Identify runs before the session start and first run events so
        /// they are tied to the PlayFab id.
        /// </summary>
        private void StartTracking()
        {
            // Init base info
            _baseInfo = InitializeBaseInfo();

            // Never null at this point, because Start created Infinario before any path into this
            // method and the base info was assigned above.
            Dictionary<string, object> info = GetUpdatedMainInfo();

            // Identify player
            _infinario.Identify(Singleton<PlayfabManager>.Instance.PlayfabId, info);

            // Track session start with main info
            _infinario.TrackSessionStart(info);

            // Track First Run
            if (!ApplicationData.infinarioFirstRun) {
                // The flag is written and saved only after the event is queued. If the app ends
                // before Save, first_run is sent again on the next launch.
                InternalTrack(first_run, info);
                ApplicationData.infinarioFirstRun = true;
                // Persists the flag so first_run goes out only once for this stored application
                // data.
                ApplicationDS.Save();
            }
        }

        /// <summary>
        /// The starting shields sent here use the same keys as the full match_end, so start and end
        /// values can be paired.
        /// </summary>
        public static void MatchStart(int nOfPlayerHeroes, int nOfEnemyHeroes, string gameMode, int playerShields, int enemyShields)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(match_start, new Dictionary<string, object>(info) {
                    { "player_heroes", nOfPlayerHeroes },
                    { "enemy_heroes", nOfEnemyHeroes },
                    { "game_mode", gameMode },
                    { "player_shields_starting", playerShields },
                    { "enemy_shields_starting", enemyShields }
                });
            }
        }

        /// <summary>
        /// Sends the same match_end event as MatchEnd with only its first eleven properties.
        /// Reports must allow for the combat, coin and shield spend keys being absent. The scores
        /// are reported under player_score and enemy_score.
        /// </summary>
        public static void MatchEndBase(int matchDuration, int autoplayDuration, string result, int playerScore, int enemyScore, string gameMode, bool chestReceived, int revivesUsed, string aiSkillAverage, int playerTotalGoals, int enemyTotalGoals)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(match_end, new Dictionary<string, object>(info) {
                    { "match_duration", matchDuration },
                    { "autoplay_duration", autoplayDuration },
                    { "result", result },
                    { "player_score", playerScore },
                    { "enemy_score", enemyScore },
                    { "game_mode", gameMode },
                    { "chest_received", chestReceived },
                    { "revives_used", revivesUsed },
                    { "ai_skill_average", aiSkillAverage },
                    { "goals_player_total", playerTotalGoals },
                    { "goals_enemy_total", enemyTotalGoals }
                });
            }
        }

        /// <summary>
        /// The full match_end event, a superset of MatchEndBase. The shared keys must keep the same
        /// names in both so reports line up.
        /// </summary>
        public static void MatchEnd(int matchDuration, int autoplayDuration, string result, int playerScore, int enemyScore, string gameMode, bool chestReceived, int revivesUsed, string aiSkillAverage, int playerTotalGoals, int enemyTotalGoals,
            int damageDealt, int damageReceived, int playerPowerupsCount, int playerDebuffCount, int enemyPowerupsCount, int enemyDebuffCount,
            int coinsEarned, int playerShieldsStarting, int playerShieldsSpent, int enemyShieldsStarting, int enemyShieldsSpent)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(match_end, new Dictionary<string, object>(info) {
                    { "match_duration", matchDuration },
                    { "autoplay_duration", autoplayDuration },
                    { "result", result },
                    { "player_score", playerScore },
                    { "enemy_score", enemyScore },
                    { "game_mode", gameMode },
                    { "chest_received", chestReceived },
                    { "revives_used", revivesUsed },
                    { "ai_skill_average", aiSkillAverage },
                    { "goals_player_total", playerTotalGoals },
                    { "goals_enemy_total", enemyTotalGoals },
                    { "damage_dealt", damageDealt },
                    { "damage_received", damageReceived },
                    { "player_powerups_count", playerPowerupsCount },
                    { "player_debuff_count", playerDebuffCount },
                    { "enemy_powerups_count", enemyPowerupsCount },
                    { "enemy_debuff_count", enemyDebuffCount },
                    { "coins_earned", coinsEarned },
                    { "player_shields_starting", playerShieldsStarting },
                    { "player_shields_spent", playerShieldsSpent },
                    { "enemy_shields_starting", enemyShieldsStarting },
                    { "enemy_shields_spent", enemyShieldsSpent }
                });
            }
        }

        public static void Revive(string currencyType, int amount)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(revive, new Dictionary<string, object>(info) {
                    { "currency", currencyType },
                    { "amount", amount }
                });
            }
        }

        public static void Reward(string currencyType, string itemName, int amount, string source)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(reward, new Dictionary<string, object>(info) {
                    { "type", currencyType },
                    { "name", itemName },
                    { "amount", amount },
                    { "source", source }
                });
            }
        }

        /// <summary>
        /// baseCost and grossAmount are ints and are sent as given, with the currency code
        /// alongside.
        /// </summary>
        public static void RealPayment(string source, string productID, string itemName, int baseCost, int grossAmount, string currency, string platform)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(real_payment, new Dictionary<string, object>(info) {
                    { "source", source },
                    { "productID", productID },
                    { "item_name", itemName },
                    { "base_cost", baseCost },
                    { "gross_amount", grossAmount },
                    { "currency", currency },
                    { "platform", platform }
                });
            }
        }

        public static void VirtualPayment(string type, string productName, string source, string currencyUsed, int amountUsed)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(virtual_payment, new Dictionary<string, object>(info) {
                    { "type", type },
                    { "name", productName },
                    { "source", source },
                    { "currency_used", currencyUsed },
                    { "amount_used", amountUsed }
                });
            }
        }

        public static void ChestInteraction(string actionType, string chestType, bool usedSpeedup, int speedupCost)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(chest_interaction, new Dictionary<string, object>(info) {
                    { "action_type", actionType },
                    { "chest_type", chestType },
                    { "used_speedup", usedSpeedup },
                    { "speedup_cost", speedupCost }
                });
            }
        }

        //Ad Events
        #region Ad Events

        public static void VideoAdClickedBase(string source)
        {
            // VideoAdClickedBase sends video_ad_clicked with only the source. VideoAdClicked sends
            // the same event with position and reward details.
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(video_ad_clicked, new Dictionary<string, object>(info) {
                    { "source", source }
                });
            }
        }

        public static void VideoAdClicked(string source, int adPosition, int adsTotal, string rewardName, int rewardAmount)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(video_ad_clicked, new Dictionary<string, object>(info) {
                    { "source", source },
                    { "ad_position", adPosition },
                    { "ads_total", adsTotal },
                    { "reward_name", rewardName },
                    { "reward_amount", rewardAmount }
                });
            }
        }

        public static void VideoAdWatchedBase(string source)
        {
            // The short form of video_ad_watched, with only the source. It shares the event name
            // with VideoAdWatched.
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(video_ad_watched, new Dictionary<string, object>(info) {
                    { "source", source }
                });
            }
        }

        public static void VideoAdWatched(string source, int adPosition, int adsTotal, string rewardName, int rewardAmount)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(video_ad_watched, new Dictionary<string, object>(info) {
                    { "source", source },
                    { "ad_position", adPosition },
                    { "ads_total", adsTotal },
                    { "reward_name", rewardName },
                    { "reward_amount", rewardAmount }
                });
            }
        }


        public static void InterstitialStatic(string source)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(interstitial_static, new Dictionary<string, object>(info) {
                    { "source", source }
                });
            }
        }

        #endregion

        #region Tutorial events

        public static void TutorialStart(string tutorialName)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(tutorial_start, new Dictionary<string, object>(info) {
                    { "tutorial_name", tutorialName }
                });
            }
        }

        public static void TutorialSkip(string tutorialName, int stepNumber)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(tutorial_skip, new Dictionary<string, object>(info) {
                    { "tutorial_name", tutorialName },
                    { "step_number", stepNumber }
                });
            }
        }

        public static void TutorialStep(string tutorialName, int stepNumber)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(tutorial_step, new Dictionary<string, object>(info) {
                    { "tutorial_name", tutorialName },
                    { "step_number", stepNumber }
                });
            }
        }

        #endregion

        #region Card upgrades

        /// <summary>
        /// Sends hero_upgrade without the stat and cost keys that HeroUpgrade adds. Both share one
        /// event name.
        /// </summary>
        public static void HeroUpgradeBase(string name, int levelOld, int levelNew, string cardRarity)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(hero_upgrade, new Dictionary<string, object>(info) {
                    { "name", name },
                    { "level_old", levelOld },
                    { "level_new", levelNew },
                    { "card_rarity", cardRarity }
                });
            }
        }

        /// <summary>
        /// Old and new values are passed by the caller as given. Nothing here checks that levelNew
        /// exceeds levelOld.
        /// </summary>
        public static void HeroUpgrade(string name, int levelOld, int levelNew, string cardRarity, int damageOld, int damageNew, int healthOld, int healthNew, int cardsAmount, int cardsUsed, int coinsUsed)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(hero_upgrade, new Dictionary<string, object>(info) {
                    { "name", name },
                    { "level_old", levelOld },
                    { "level_new", levelNew },
                    { "card_rarity", cardRarity },
                    { "damage_old", damageOld },
                    { "damage_new", damageNew },
                    { "health_old", healthOld },
                    { "health_new", healthNew },
                    { "cards_amount", cardsAmount },
                    { "cards_used", cardsUsed },
                    { "coins_used", coinsUsed }
                });
            }
        }

        #endregion

        #region Promote demote

        /// <summary>
        /// Promote and demote send identical properties. Only the event name tells the direction.
        /// </summary>
        public static void LeaguePromote(int newLeague, string newLeagueName, int oldLeague, string oldLeagueName)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(league_promote, new Dictionary<string, object>(info) {
                    { "new_league", newLeague },
                    { "new_league_name", newLeagueName },
                    { "old_league", oldLeague },
                    { "old_league_name", oldLeagueName }
                });
            }
        }

        public static void LeagueDemote(int newLeague, string newLeagueName, int oldLeague, string oldLeagueName)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(league_demote, new Dictionary<string, object>(info) {
                    { "new_league", newLeague },
                    { "new_league_name", newLeagueName },
                    { "old_league", oldLeague },
                    { "old_league_name", oldLeagueName }
                });
            }
        }
        #endregion

        #region Rank up prompt

        public static void RankUp(int newRank)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();
            if (info != null) {
                InternalTrack(rank_up, new Dictionary<string, object>(info) {
                    {"new_rank",newRank}
                });
            }
        }
        #endregion

        #region Offers


        /// <summary>
        /// The action value repeats what the event name already says, so view and click rows can be
        /// told apart if they are merged.
        /// </summary>
        public static void OfferView(string productID, string itemName, int baseCost, int grossAmount, string currency, string platform, string source)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(offer_view, new Dictionary<string, object>(info) {
                    { "productID", productID },
                    { "item_name", itemName },
                    { "base_cost", baseCost },
                    { "gross_amount", grossAmount },
                    { "currency", currency },
                    { "platform", platform },
                    { "source", source },
                    { "action", "view" }
                });
            }
        }

        /// <summary>
        /// Same properties as OfferView, with action set to click.
        /// </summary>
        public static void OfferClick(string productID, string itemName, int baseCost, int grossAmount, string currency, string platform, string source)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();

            if (info != null) {
                InternalTrack(offer_click, new Dictionary<string, object>(info) {
                    { "productID", productID },
                    { "item_name", itemName },
                    { "base_cost", baseCost },
                    { "gross_amount", grossAmount },
                    { "currency", currency },
                    { "platform", platform },
                    { "source", source },
                    { "action", "click" }
                });
            }
        }

        #endregion

        #region Rate Game prompt

        /// <summary>
        /// Carries only the main info and no event-specific keys.
        /// </summary>
        public static void RatingPrompt()
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();
            if (info != null) {
                InternalTrack(rating_prompt, new Dictionary<string, object>(info));
            }
        }
        #endregion

        #region Change deck
        /// <summary>
        /// heroOldName is sent as hero_old_name. This is the short form of roster_change,
        /// without level, HP and damage.
        /// </summary>
        public static void RosterChangeBase(int rosterSize, int rosterSizeActive, string heroOldName, string heroOldRarity, string heroNewName, string heroNewRarity)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();
            if (info != null) {
                InternalTrack(roster_change, new Dictionary<string, object>(info) {
                    {"roster_size", rosterSize },
                    {"roster_size_active", rosterSizeActive},
                    {"hero_old_name",heroOldName},
                    {"hero_old_rarity",heroOldRarity},
                    {"hero_new_name",heroNewName},
                    {"hero_new_rarity",heroNewRarity}
                });
            }

        }
        /// <summary>
        /// The full roster_change. The old and new hero fields mirror each other key for key.
        /// </summary>
        public static void RosterChange(int rosterSize, int rosterSizeActive, string heroOldName, string heroOldRarity,int heroOldLevel,int heroOldHP,int heroOldDamage, string heroNewName, string heroNewRarity, int heroNewLevel, int heroNewHP, int heroNewDamage)
        {
            Dictionary<string, object> info = GetUpdatedMainInfo();
            if (info != null) {
                InternalTrack(roster_change, new Dictionary<string, object>(info) {
                    {"roster_size", rosterSize },
                    {"roster_size_active", rosterSizeActive},
                    {"hero_old_name",heroOldName},
                    {"hero_old_rarity",heroOldRarity},
                    {"hero_old_level",heroOldLevel},
                    {"hero_old_hp",heroOldHP},
                    {"hero_old_damage",heroOldDamage},
                    {"hero_new_name",heroNewName},
                    {"hero_new_rarity",heroNewRarity},
                    {"hero_new_level",heroNewLevel},
                    {"hero_new_hp",heroNewHP},
                    {"hero_new_damage",heroNewDamage}
                });
            }
        }
        #endregion
    }
}

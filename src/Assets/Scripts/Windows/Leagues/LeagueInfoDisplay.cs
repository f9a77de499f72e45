/*
 * Fills a league panel from a season. The title comes from a localization term or the plain season
 * name. Multiplayer leagues also set the daily coin limit, the coins per match and the league
 * image. The crowns needed for the season's first match are shown with a trailing "+". The season
 * is stored so the rewards button, wired while enabled, can open the league rewards window for it.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Windows.Leagues {

    using ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
    using static Core.Game;
    using Data.ConditionalReward;
    using ExternalAssets.DorlaVia.CampaignSystem.Season;
    using DorlaVia.View.Window;
    using Objects.LeveledCards.Characters;
    using System.Collections.Generic;
    using I2.Loc;

    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;


    public class LeagueInfoDisplay : MonoBehaviour {

        public TextMeshProUGUI LeagueTitle;
        public Localize LeagueTitleLoc;
        public Image LeagueImage;
        public TextMeshProUGUI CrownsRequired;
        public GameObject UnlockedCards;
        public Transform UnlockedCardsParent;
        public GameObject CardPrefab;
        public Button ShowRewardsButton;

        public TextMeshProUGUI DailyLimit;
        public TextMeshProUGUI CoinsPerMatch;

        private ASeason _league;

        private void OnEnable() {
            if(ShowRewardsButton != null) {
                ShowRewardsButton.onClick.AddListener(OnShowRewardsClicked);
            }
        }

        private void OnDisable() {
            if (ShowRewardsButton != null) {
                ShowRewardsButton.onClick.RemoveListener(OnShowRewardsClicked);
            }
        }

        /// <summary>
        /// Sends the stored season cast to MultiplayerLeague. Before UpdateFromSeason has run, or
        /// for another season type, the context's League is null.
        /// </summary>
        private void OnShowRewardsClicked() {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            WindowMgr.OpenWindow(WindowID.LeagueRewards, WindowManager.GetParentWindowDetail(gameObject),
                new LeagueRewardsWindowController.LeagueRewardsWindowContext {
                    League = _league as MultiplayerLeague
                });
        }

        public void UpdateFromSeason(ASeason season, List<CharacterCardDefinition> cardsUnlockedFromSeason) {
            if(LeagueTitleLoc != null) {
                // When a Localize component is assigned, its term sets the title and SeasonName is
                // not used.
                LeagueTitleLoc.SetTerm(season.SeasonTerm.Term);
            }
            else {
                LeagueTitle.text = season.SeasonName;
            }


            if (season is MultiplayerLeague) {
                var multiplayerSeason = season as MultiplayerLeague;

                if (DailyLimit != null) {
                    // Shows three times MaxPeriodCoins; for example, 40 shows "120".
                    DailyLimit.text = (3 * multiplayerSeason.MaxPeriodCoins).ToString();
                }

                if (CoinsPerMatch != null) {
                    var rewards =  multiplayerSeason.MatchReward.ConditionalReward.CountRewards();
                    // Equal bounds show a single number such as "5"; otherwise a range such as
                    // "5-10" is shown.
                    if(rewards.Coins.Min == rewards.Coins.Max) {
                        CoinsPerMatch.SetText(rewards.Coins.Min.ToString());
                    } else {
                        CoinsPerMatch.SetText($"{rewards.Coins.Min}-{rewards.Coins.Max}");
                    }

                }

                if(LeagueImage != null) {
                    LeagueImage.sprite = multiplayerSeason.LeagueImage;
                }
            }

            var firstMatch = season.GetFirstMatch();
            if (CrownsRequired != null) {
                // For example, CrownsToUnlock 200 shows "200+".
                CrownsRequired.text = firstMatch.CrownsRequirement.CrownsToUnlock + "+";
            }

            _league = season;
        }
    }
}

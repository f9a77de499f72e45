/*
 * Decides whether a pre-match view offers a normal league match or a boss fight, and starts
 * whichever the player picks. On show it wires both buttons and runs SwitchStartMatchButton, which
 * compares the player's crowns with season crown thresholds and the next boss index. A normal
 * match needs a loaded, non-tournament opponent in MultiplayerData. When none is ready, the click
 * requests one, shows a loading popup and waits on OnOpponentTeamLoadedSignal, which calls
 * StartMatch. A boss fight instead fills MultiplayerData.NextOpponent from the boss table before
 * starting the match.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.UI;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using System.Linq;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Behaviour;

namespace Assets.Scripts.Screens.PreLevelLeadeboardScreen
{
    public class StartMatchButtonSwitcher : ABaseViewBehaviour
    {
        public Button BossFightButton;
        public Button StartMatchButton;

        /// <summary>
        /// True only while a click is waiting for an opponent to load; StartMatch reads it to know
        /// it must hide the popup and unsubscribe.
        /// </summary>
        bool _bStartMatchOnOpponentLoaded;

        [SerializeField]
        GameObject _loadingPopup;

        private float time;


        protected internal override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            time = 0.1f;

            // Listeners are added on every show and removed in OnHideView, so each show and hide
            // pair leaves each click handler attached once.
            if (StartMatchButton) StartMatchButton.onClick.AddListener(OnStartMatchClicked);
            if (BossFightButton) BossFightButton.onClick.AddListener(OnStartBossFight);

            SwitchStartMatchButton();
        }

        protected internal override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);
 
            // Drops a pending wait for an opponent, so a load that finishes after the view is
            // hidden does not start a match.
            MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(StartMatch);
            if(StartMatchButton != null) StartMatchButton.onClick.RemoveListener(OnStartMatchClicked);
            if (BossFightButton) BossFightButton.onClick.RemoveListener(OnStartBossFight);
        }

        void SwitchStartMatchButton()
        {
            var seasons = MultiplayerLeaguesManager.Instance.Seasons;
            var crowns = PlayfabManager.Instance.Crowns;
            int lastBelowSeason = 0;
            // Seasons must hold at least one entry, since index 0 is read before any check.
            var activeSeason = seasons[lastBelowSeason];

            // One past the player's LastKilledBoss. It is used as the index of the boss to fight
            // next, both here and in OnStartBossFight.
            var lastKilledBoss = PlayfabManager.Instance.Player.LastKilledBoss + 1;

            // Finds the highest season whose first match's crown requirement the player meets, and
            // stops at the first unmet one. Example: requirements 0, 100 and 300 with 150 crowns
            // give lastBelowSeason 1.
            for (int i = 1; i < seasons.Count; i++)
            {
                if(crowns >= seasons[i].GetFirstMatch().CrownsRequirement.CrownsToUnlock)
                {
                    activeSeason = seasons[i];
                    lastBelowSeason = i;
                }
                else
                    break;
            }

            int crownsMaxSpace = 0;
            bool isLastBossFight = false;

            // Sets crownsMaxSpace, the crowns needed before the boss button appears. When the next
            // boss lies past the seasons, the threshold is the reached season's requirement plus
            // CrownsSpaceAfterLeagues for each boss beyond them. When BossesForLeagues has no
            // entry for it, the threshold is int.MaxValue, which keeps the normal match button.
            if (lastKilledBoss + 1 >= seasons.Count)
            {
                if (GlobalData.ApplicationDataLoaded.BossesForLeagues.Length > lastKilledBoss + 1)
                {
                    isLastBossFight = lastBelowSeason + 1 == seasons.Count;
                    crownsMaxSpace = seasons[lastBelowSeason].GetFirstMatch().CrownsRequirement.CrownsToUnlock;

                    // Example: 3 seasons, a reached season requiring 300, CrownsSpaceAfterLeagues
                    // 50 and lastKilledBoss 2 give 300 + (3 - 3 + 1) * 50 = 350.
                    crownsMaxSpace += ((lastKilledBoss + 1) - seasons.Count + 1) * GlobalData.ApplicationDataLoaded.CrownsSpaceAfterLeagues;
                }
                else
                    crownsMaxSpace = int.MaxValue;
            }
            else
                crownsMaxSpace = seasons[lastKilledBoss + 1].GetFirstMatch().CrownsRequirement.CrownsToUnlock;


            // && binds tighter than ||. The normal match shows when the next boss index is past
            // the reached season and this is not the last boss fight, or when crowns are still
            // below crownsMaxSpace. Otherwise the boss button replaces it. Example: a threshold of
            // 350 with 350 crowns leaves a gap of 0.
            if (lastKilledBoss > lastBelowSeason && !isLastBossFight || (crownsMaxSpace - crowns) > 0)
            {
                if (BossFightButton != null)
                    BossFightButton.gameObject.SetActive(false);
                if (StartMatchButton != null)
                    StartMatchButton.gameObject.SetActive(true);

            }
            else
            {
                if (BossFightButton != null)
                    BossFightButton.gameObject.SetActive(true);
                if (StartMatchButton != null)
                    StartMatchButton.gameObject.SetActive(false);

            }

        }

        /// <summary>
        /// Parameterless overload that a button's onClick can bind to; it passes no player ID.
        /// </summary>
        public void OnStartMatchClicked()
        {
            OnStartMatchClicked(null);
        }

        public void OnStartMatchClicked(string playerID = null)
        {
            SoundManager.PlaySFX(Assets.Scripts.Data.SoundModel.Instance.ButtonClick);

            // A ready opponent must have a Character, must not be mid-fetch and must not be a
            // tournament opponent; anything else goes through a fresh request.
            if (MultiplayerData.NextOpponent != null && MultiplayerData.NextOpponent.Character != null && !MultiplayerData.IsCurrentlyGettingOpponent && !MultiplayerData.IsTournament)
            {
                StartMatch();
            }
            else
            {
                // Skips a second request while a fetch is already running, but still waits on the
                // signal for that fetch.
                if (!MultiplayerData.IsCurrentlyGettingOpponent && PlayfabManager.Instance.IsLoggedIn)
                {
                    PlayfabManager.Instance.GetOpponentTeam(playerID);
                }
                _bStartMatchOnOpponentLoaded = true;
                _loadingPopup.SetActive(true);
                MultiplayerData.OnOpponentTeamLoadedSignal.AddListener(StartMatch);
            }


        }

        private void StartMatch()
        {
            // Only the deferred path sets the flag, so this cleanup runs once, and a direct call
            // skips it.
            if (_bStartMatchOnOpponentLoaded)
            {
                _bStartMatchOnOpponentLoaded = false;
                _loadingPopup.SetActive(false);
                MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(StartMatch);
            }

            // A tournament opponent cannot be used here, so re-entering the click flow requests a
            // normal one.
            if(MultiplayerData.IsTournament)
            {
                OnStartMatchClicked();
                return;
            }

            var loadScene = MultiplayerLeaguesManager.Instance.StartMatch();

            // If the manager does not load the match scene, the click flow runs again and requests
            // an opponent if needed.
            if (!loadScene)
                OnStartMatchClicked();


        }

        private void OnStartBossFight()
        {
            var levelSettings = new MultiplayerLevelSettings();

            // Same next-boss index as in SwitchStartMatchButton; BossesForLeagues must have an
            // entry at it.
            var lastKilledBoss = PlayfabManager.Instance.Player.LastKilledBoss + 1;
            var currBoss = GlobalData.ApplicationDataLoaded.BossesForLeagues[lastKilledBoss];

            // Replaces any loaded opponent with one built from the boss entry. The boss index
            // becomes its PlayfabID, its XP sits one above the minimum for the boss level, and the
            // boss's crown reward becomes MPPoints.
            MultiplayerData.NextOpponent = new OpponentData();
            MultiplayerData.NextOpponent.PlayfabID = lastKilledBoss.ToString() ;
            MultiplayerData.NextOpponent.Name = currBoss.Name;
            MultiplayerData.NextOpponent.XP = PlayfabManager.Instance.Player.GetMinXPAtLevel(currBoss.Lvl) + 1; 
            MultiplayerData.NextOpponent.MPPoints = currBoss.RewardCrowns;
            MultiplayerData.NextOpponent.Type = OpponentType.Boss;
            MultiplayerData.NextOpponent.Country = currBoss.Country;
            MultiplayerData.NextOpponent.Character = currBoss.Character;

            var loadScene = MultiplayerLeaguesManager.Instance.StartMatch();

            // Falls back to the normal click flow if the match scene does not load.
            if (!loadScene)
                OnStartMatchClicked();

        }
    }
}

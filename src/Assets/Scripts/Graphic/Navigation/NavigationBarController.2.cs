using Assets.ExternalAssets.DorlaVia.View.Window;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Navigation
{
    /// <summary>
    /// Bottom navigation bar. It routes button clicks to screen changes, highlights the button for
    /// the current screen, and swaps the stadium and tournament buttons for locked versions until
    /// they unlock.
    /// </summary>
    public class NavigationBarController : MonoBehaviour
    {
        public enum NavigationButtons
        {
            Shop = 0,
            Play = 1,
            Album = 2,
            Rewards = 3,
            Championship = 4,
            Stadium = 5
        }

        public Button ShopButton;
        public Button PlayButton;
        public Button AlbumButton;
        public Button RewardsButton;
        public Button ChampionshipButton;
        public Button ChampionshipLockedButton;
        public Button StadiumButton;
        public Button StadiumLockedButton;
        public Text StadiumLockedNum;
        public SpecialOfferButton SpecialOfferButton;

        [Header("Unselected preset")]
        public ColorBlock UnselectedColors;

        [Header("Selected preset")]
        public ColorBlock SelectedColors;

        [Header("Stadium unlock")]
        public int UnlockStadiumFromCmp = 3;

        [Header("Tournament unlock")]
        public int UnlockTournamentFromMatchesWon = 4;

        public TutorialAlbumController AlbumController;
        public PlayerUpgradeHint AlbumHint;        
        
        /// <summary>
        /// Lock state is worked out again on every enable, so progress made while the bar was
        /// hidden shows the next time it appears.
        /// </summary>
        private void OnEnable()
        {
            if (IsStadiumUnlocked())
            {
                if (StadiumButton)
                {
                    StadiumButton.gameObject.SetActive(true);
                }

                if (StadiumLockedButton)
                {
                    StadiumLockedButton.gameObject.SetActive(false);
                }
            }
            else
            {

                if(StadiumButton)
                {
                    StadiumButton.gameObject.SetActive(false);
                }

                if(StadiumLockedButton)
                {
                    StadiumLockedButton.gameObject.SetActive(true);
                }

                if (StadiumLockedNum)
                {
                    // Shows the season number the player has to reach.
                    StadiumLockedNum.text = UnlockStadiumFromCmp.ToString();
                }
            }

            if(ChampionshipButton)
            {
                ChampionshipButton.gameObject.SetActive(IsTournamentUnlocked());
            }

            if(ChampionshipLockedButton)
            {
                ChampionshipLockedButton.gameObject.SetActive(!IsTournamentUnlocked());
            }

            // Listeners are added here and removed in OnDisable. Each enable cycle then holds
            // exactly one subscription per button. Adding them elsewhere without removing them
            // would make a single click fire the handler several times. The locked buttons get no
            // handler here.
            if (PlayButton)
            {
                PlayButton.onClick.AddListener(OnPlayClicked);
            }

            if (AlbumButton)
            {
                AlbumButton.onClick.AddListener(OnAlbumClicked);
            }

            if (RewardsButton)
            {
                RewardsButton.onClick.AddListener(OnRewardClicked);
            }

            if (StadiumButton)
            {
                StadiumButton.onClick.AddListener(OnStadiumClicked);
            }

            if (ChampionshipButton)
            {
                ChampionshipButton.onClick.AddListener(OnChampionshipClicked);
            }
        }

        /// <summary>
        /// This must mirror OnEnable, removing the same handlers from the same buttons.
        /// </summary>
        private void OnDisable()
        {
            if (PlayButton)
            {
                PlayButton.onClick.RemoveListener(OnPlayClicked);
            }

            if (AlbumButton)
            {
                AlbumButton.onClick.RemoveListener(OnAlbumClicked);
            }

            if (RewardsButton)
            {
                RewardsButton.onClick.RemoveListener(OnRewardClicked);
            }

            if (StadiumButton)
            {
                StadiumButton.onClick.RemoveListener(OnStadiumClicked);
            }

            if (ChampionshipButton)
            {
                ChampionshipButton.onClick.RemoveListener(OnChampionshipClicked);
            }
        }        

        /// <summary>
        /// Exactly one button gets SelectedColors for the five screens handled here. The shop
        /// button is never selected. On any other screen the colors stay as they were last set.
        /// </summary>
        public void UpdateSelection()
        {
            if (ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN)
            {
                if (ShopButton)
                {
                    ShopButton.colors = UnselectedColors;
                }
                if (AlbumButton)
                {
                    AlbumButton.colors = SelectedColors;
                }
                if (PlayButton)
                {
                    PlayButton.colors = UnselectedColors;
                }
                if (StadiumButton)
                {
                    StadiumButton.colors = UnselectedColors;
                }
                if (RewardsButton)
                {
                    RewardsButton.colors = UnselectedColors;
                }
                if (ChampionshipButton)
                {
                    ChampionshipButton.colors = UnselectedColors;
                }
            }
            else if (ScreenMgr.CurrentScreenID == ScreenIDs.MULTIPLAYER_SCREEN)
            {
                if (ShopButton)
                {
                    ShopButton.colors = UnselectedColors;
                }
                if (AlbumButton)
                {
                    AlbumButton.colors = UnselectedColors;
                }
                if (PlayButton)
                {
                    PlayButton.colors = SelectedColors;
                }
                if (StadiumButton)
                {
                    StadiumButton.colors = UnselectedColors;
                }
                if (RewardsButton)
                {
                    RewardsButton.colors = UnselectedColors;
                }
                if (ChampionshipButton)
                {
                    ChampionshipButton.colors = UnselectedColors;
                }
            }
            else if (ScreenMgr.CurrentScreenID == ScreenIDs.REWARDS_SCREEN)
            {
                if (ShopButton)
                {
                    ShopButton.colors = UnselectedColors;
                }
                if (AlbumButton)
                {
                    AlbumButton.colors = UnselectedColors;
                }
                if (PlayButton)
                {
                    PlayButton.colors = UnselectedColors;
                }
                if (StadiumButton)
                {
                    StadiumButton.colors = UnselectedColors;
                }
                if (RewardsButton)
                {
                    RewardsButton.colors = SelectedColors;
                }
                if (ChampionshipButton)
                {
                    ChampionshipButton.colors = UnselectedColors;
                }
            }
            else if (ScreenMgr.CurrentScreenID == ScreenIDs.STADIUM_SCREEN)
            {
                if (ShopButton)
                {
                    ShopButton.colors = UnselectedColors;
                }
                if (AlbumButton)
                {
                    AlbumButton.colors = UnselectedColors;
                }
                if (PlayButton)
                {
                    PlayButton.colors = UnselectedColors;
                }
                if (StadiumButton)
                {
                    StadiumButton.colors = SelectedColors;
                }
                if (RewardsButton)
                {
                    RewardsButton.colors = UnselectedColors;
                }
                if (ChampionshipButton)
                {
                    ChampionshipButton.colors = UnselectedColors;
                }
            }
            else if (ScreenMgr.CurrentScreenID == ScreenIDs.TOURNAMENT_SCREEN)
            {
                if (ShopButton)
                {
                    ShopButton.colors = UnselectedColors;
                }
                if (AlbumButton)
                {
                    AlbumButton.colors = UnselectedColors;
                }
                if (PlayButton)
                {
                    PlayButton.colors = UnselectedColors;
                }
                if (StadiumButton)
                {
                    StadiumButton.colors = UnselectedColors;
                }
                if (RewardsButton)
                {
                    RewardsButton.colors = UnselectedColors;
                }
                if (ChampionshipButton)
                {
                    ChampionshipButton.colors = SelectedColors;
                }
            }
        }
        
        /// <summary>
        /// Marks the first album tutorial as played and no longer running, then opens the album the
        /// same way a normal click does, sound included.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowDetail wd, object context)
        {
            GlobalData.HintsData.AlbumTutorial1Played = true;
            GlobalData.HintsData.AlbumTutorial1Running = false; 

            OnAlbumClicked();
        }

        public void TutorialAlbumBtnOpenWindowCallback(WindowDetail wd)
        {
           
        }
        
        /// <summary>
        /// Lets the tutorial send the player to the play screen through the same path as a real
        /// click.
        /// </summary>
        public void TutorialOnHomeClicked()
        {
            OnPlayClicked();
        }

        /// <summary>
        /// Does nothing when no special-offer button is assigned.
        /// </summary>
        public void CheckSpecialOfferButtonState()
        {
            if (SpecialOfferButton != null)
                SpecialOfferButton.AfterShowCallback();
        }

        /// <summary>
        /// Returns null when the button isn't assigned or the value has no case, so callers must
        /// handle null.
        /// </summary>
        public GameObject GetNavigationButton(NavigationButtons button)
        {
            switch (button)
            {
                case NavigationButtons.Shop:
                    return ShopButton != null ? ShopButton.gameObject : null;

                case NavigationButtons.Play:
                    return PlayButton != null ? PlayButton.gameObject : null;

                case NavigationButtons.Album:
                    return AlbumButton != null ? AlbumButton.gameObject : null;

                case NavigationButtons.Rewards:
                    return RewardsButton != null ? RewardsButton.gameObject : null;

                case NavigationButtons.Championship:
                    return ChampionshipButton != null ? ChampionshipButton.gameObject : null;

                case NavigationButtons.Stadium:
                    return StadiumButton != null ? StadiumButton.gameObject : null;

                default:
                    return null;
            }
        }

        /// <summary>
        /// The click sound plays even when the player is already on this screen. Only the screen
        /// change is skipped, so tapping again doesn't reload it.
        /// </summary>
        private void OnPlayClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            var screen = ScreenMgr.CurrentScreenID;

            if (screen != ScreenIDs.MULTIPLAYER_SCREEN)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.MULTIPLAYER_SCREEN);
            }
        }

        private void OnAlbumClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            string screen = ScreenMgr.CurrentScreenID;

            if (screen != ScreenIDs.ALBUM_SCREEN)
            {
                // The flag is cleared and saved only when it was set, so ordinary clicks don't
                // cause a save. It is cleared only when the album is actually opened.
                if (GlobalData.HintsData.NewPlayerInCollection == true)
                {
                    GlobalData.HintsData.NewPlayerInCollection = false;
                    GlobalData.HintsDS.Save();
                }

                ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
            }
        }

        private void OnRewardClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            var screen = ScreenMgr.CurrentScreenID;

            if (screen != ScreenIDs.REWARDS_SCREEN)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.REWARDS_SCREEN);
            }
        }

        private void OnStadiumClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            var screen = ScreenMgr.CurrentScreenID;

            if (screen != ScreenIDs.STADIUM_SCREEN)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.STADIUM_SCREEN);
            }
        }

        private void OnChampionshipClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            var screen = ScreenMgr.CurrentScreenID;

            if (screen != ScreenIDs.TOURNAMENT_SCREEN)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.TOURNAMENT_SCREEN);
            }
        }

        /// <summary>
        /// The stadium unlocks once any building has progressed or the current team has reached
        /// season UnlockStadiumFromCmp. The building check runs first, so the campaign lookup is
        /// skipped once a building counts.
        /// </summary>
        private bool IsStadiumUnlocked()
        {
            //If any building with star done - unlock stadium
            if ( GlobalData.BuildingsData.StadiumLevel > 1 ||
                 GlobalData.BuildingsData.AcademyLevel > 0 || 
                 GlobalData.BuildingsData.BrickyardLevel > 0 || 
                 GlobalData.BuildingsData.CinemaLevel > 0 || 
                 GlobalData.BuildingsData.FactoryLevel > 0 || 
                 GlobalData.BuildingsData.HospitalLevel > 0 || 
                 GlobalData.BuildingsData.HotelLevel > 0 || 
                 GlobalData.BuildingsData.MarketplaceLevel > 0)
            {
                return true;
            }

            string team, match;
            SoccerCampaignsManager.Instance.GetCurrentMatch(out team, out match);
            // GetSeasonIndex is zero-based, so adding one gives the season number compared against
            // UnlockStadiumFromCmp. With the default of 3, index 2 (season 3) unlocks and index 1
            // (season 2) stays locked.
            int previousSeasonNoOffset = SoccerCampaignsManager.Instance.GetSeasonIndex(team) + 1; // Convert index to actual season number

            if(previousSeasonNoOffset < UnlockStadiumFromCmp)
            {
                return false;
            }

            // Unlock
            return true;
        }

        /// <summary>
        /// With the default of 4, a player with 4 wins sees the tournament button and one with 3
        /// sees the locked one.
        /// </summary>
        private bool IsTournamentUnlocked()
        {
            return GlobalData.StatsData.MatchesWon >= UnlockTournamentFromMatchesWon;
        }
    }
}

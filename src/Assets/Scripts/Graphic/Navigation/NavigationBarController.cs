/*
 * Drives a menu's bottom navigation bar. On enable it shows either the campaign button or its
 * locked twin, depending on multiplayer wins, and hooks the tab buttons' click handlers, which it
 * unhooks again on disable. Each handler plays the click sound and asks the shared screen manager
 * for its screen unless that screen is already current; the album handler also clears and saves
 * the new-card hint flag first. UpdateSelection is called from outside to slide the selector
 * marker under the current screen's button. Start optionally collects the buttons' background
 * images, keyed by screen ID, when both background sprites are set.
 */
using System.Collections.Generic;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.View.Window;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Navigation
{
    public class NavigationBarController : UnityEngine.MonoBehaviour
    {
        public enum NavigationButtons
        {
            Shop,
            Play,
            Album,
            Campaign,
            Friends
        }


        public UnityEngine.UI.Button ShopButton;
        public UnityEngine.UI.Button PlayButton;
        public UnityEngine.UI.Button AlbumButton;
        public UnityEngine.UI.Button RewardsButton;
        public UnityEngine.UI.Button CampaignButton;
        public UnityEngine.UI.Button CampaignLockedButton;
        public UnityEngine.UI.Button FriendsButton;
        public SpecialOfferButton SpecialOfferButton;
        public TutorialAlbumController AlbumController;
        public PlayerUpgradeHint AlbumHint;
        public bool ChangeBackground;
        public UnityEngine.Sprite ActiveBg;
        public UnityEngine.Sprite NonActiveBg;
        public UnityEngine.GameObject SelectorObject;
        [UnityEngine.Header("Unselected preset")]
        public ColorBlock UnselectedColors;
        [UnityEngine.Header("Selected preset")]
        public ColorBlock SelectedColors;
        [UnityEngine.Header("Stadium unlock")]
        public int UnlockStadiumFromCmp = 3;
        [UnityEngine.Header("Tournament unlock")]
        public int UnlockTournamentFromMatchesWon = 4;

        /// <summary>
        /// Maps a screen ID to the Image behind its tab button; filled only by Start when
        /// ChangeBackground is on and both sprites are assigned.
        /// </summary>
        private Dictionary<string, Image> ButtonsImage = new Dictionary<string, Image> { };

        /// <summary>
        /// Registers the button's target graphic under ID, skipping missing buttons and graphics
        /// that are not Images. Dictionary.Add throws if the same ID is added twice, so each screen
        /// ID may be passed only once per fill.
        /// </summary>
        void AddBackground(Button button, string ID)
        {
            if (button != null && button.targetGraphic)
            {
                var background = button.targetGraphic as Image;
                if (background)
                {

                    ButtonsImage.Add(ID, background);
                }
            }
        }

        private void Start()
        {
            if (ChangeBackground)
            {
                if (ActiveBg && NonActiveBg)
                {
                    // Rebuilds the map from scratch before registering the five tab buttons;
                    // ShopButton is not included.
                    ButtonsImage = new Dictionary<string, Image> { };
                    AddBackground(PlayButton, ScreenIDs.MAIN_SCREEN);
                    AddBackground(AlbumButton, ScreenIDs.ALBUM_SCREEN);
                    AddBackground(RewardsButton, ScreenIDs.REWARDS_SCREEN);
                    AddBackground(CampaignButton, ScreenIDs.CAMPAIGN_SCREEN);
                    AddBackground(FriendsButton, ScreenIDs.FRIENDS_SCREEN);
                }
                else
                {
                    // The flag is switched off so the rest of this object treats background
                    // swapping as disabled when either sprite is missing.
                    UnityEngine.Debug.LogError("Not set ActiveBg and NonActiveBg to ChangeBackground");
                    ChangeBackground = false;
                }
            }

        }


        private void OnEnable()
        {
            // Visibility is decided only here, so wins gained while the bar stays enabled take
            // effect only the next time it is enabled. When both buttons are assigned, exactly one
            // of them is active.
            if (CampaignButton)
            {
                CampaignButton.gameObject.SetActive(IsTournamentUnlocked());
            }
            if (CampaignLockedButton)
            {
                CampaignLockedButton.gameObject.SetActive(!IsTournamentUnlocked());
            }

            // Every listener added here is removed in OnDisable, so repeated enable/disable cycles
            // never stack duplicate handlers. The locked campaign button and ShopButton get no
            // handler from this class.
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

            if (FriendsButton)
            {
                FriendsButton.onClick.AddListener(OnFriendsClicked);
            }


            if (CampaignButton)
            {
                CampaignButton.onClick.AddListener(OnCampaignClicked);
            }
        }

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

            if (FriendsButton)
            {
                FriendsButton.onClick.RemoveListener(OnFriendsClicked);
            }


            if (CampaignButton)
            {
                CampaignButton.onClick.RemoveListener(OnCampaignClicked);
            }
        }

        /// <summary>
        /// Maps the screen manager's current ID to its tab button. An ID that matches none of the
        /// five branches leaves the selector where it was.
        /// </summary>
        public void UpdateSelection()
        {
            var screen = Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID;

            if (screen == ScreenIDs.ALBUM_SCREEN)
            {
                this.UpdateSelection(AlbumButton);
            }
            else if (screen == ScreenIDs.MAIN_SCREEN)
            {
                this.UpdateSelection(PlayButton);
            }
            else if (screen == ScreenIDs.REWARDS_SCREEN)
            {
                this.UpdateSelection(RewardsButton);
            }
            else if (screen == ScreenIDs.FRIENDS_SCREEN)
            {
                this.UpdateSelection(FriendsButton);
            }
            else if (screen == ScreenID.Campaign.ToString())
            {
                this.UpdateSelection(CampaignButton);
            }


        }

        private void UpdateSelection(UnityEngine.UI.Button selectedButton)
        {

            // Only the x coordinate follows the button, so the marker keeps its own height and
            // depth. Nothing moves if the selector is unassigned or the button is inactive, for
            // example the campaign button while it is still locked.
            if (SelectorObject && selectedButton != null && selectedButton.gameObject.activeInHierarchy)
            {
                SelectorObject.transform.position = new UnityEngine.Vector3(
                    selectedButton.gameObject.transform.position.x,
                    SelectorObject.transform.position.y,
                    SelectorObject.transform.position.z
                );
            }
        }

        /// <summary>
        /// Public wrapper that runs the play-button click path, click sound included, for callers
        /// outside the bar.
        /// </summary>
        public void TutorialOnHomeClicked()
        {
            this.OnPlayClicked();
        }

        /// <summary>
        /// Forwards to the special offer button's AfterShowCallback when one is assigned and does
        /// nothing otherwise.
        /// </summary>
        public void CheckSpecialOfferButtonState()
        {
            if (this.SpecialOfferButton != null)
            {
                this.SpecialOfferButton.AfterShowCallback();
            }
        }

        /// <summary>
        /// Returns the GameObject of the requested button, or null when that field is unassigned or
        /// the value lies outside the enum. The enum has no entry for the rewards button.
        /// </summary>
        public UnityEngine.GameObject GetNavigationButton(NavigationButtons button)
        {
            switch (button)
            {
                case NavigationButtons.Shop:
                    return this.ShopButton != null ? this.ShopButton.gameObject : null;
                case NavigationButtons.Play:
                    return this.PlayButton != null ? this.PlayButton.gameObject : null;
                case NavigationButtons.Album:
                    return this.AlbumButton != null ? this.AlbumButton.gameObject : null;
                case NavigationButtons.Campaign:
                    return this.CampaignButton != null ? this.CampaignButton.gameObject : null;
                case NavigationButtons.Friends:
                    return this.FriendsButton != null ? this.FriendsButton.gameObject : null;
            }

            return null;
        }

        #region PRIVATE

        private void OnPlayClicked()
        {
            // The sound plays on every tap, even when the current screen is already the target and
            // no screen change follows.
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            var screen = Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID;

            if (screen == ScreenIDs.MAIN_SCREEN)
            {
                return;
            }

            Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
        }

        private void OnAlbumClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            var screen = Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID;

            if (screen != ScreenIDs.ALBUM_SCREEN)
            {
                // Opening the album clears the persisted new-card hint flag and saves it before
                // the screen change. The save is skipped when the flag is already false.
                if (GlobalData.HintsData.NewPlayerInCollection)
                {
                    GlobalData.HintsData.NewPlayerInCollection = false;
                    GlobalData.HintsDS.Save();
                }

                Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);

            }
        }

        private void OnRewardClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            var screen = Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID;

            if (screen != ScreenIDs.REWARDS_SCREEN)
            {
                Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.REWARDS_SCREEN);
            }
        }

        private void OnCampaignClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            var screen = Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID;

            if (screen != ScreenIDs.CAMPAIGN_SCREEN)
            {
                Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.CAMPAIGN_SCREEN);
            }
        }

        private void OnFriendsClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            var screen = Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID;
            if (screen != ScreenIDs.FRIENDS_SCREEN)
            {
                Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.FRIENDS_SCREEN);
            }
        }

        /// <summary>
        /// The comparison is inclusive, so reaching the threshold exactly unlocks the campaign.
        /// </summary>
        private bool IsTournamentUnlocked()
        {
            return GlobalData.StatsData.MatchesWonMultiplayer >= this.UnlockTournamentFromMatchesWon;
        }


        #endregion
    }
}

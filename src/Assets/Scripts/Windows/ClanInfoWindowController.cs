/*
 * Shows one clan's details and member list, with actions that depend on whether the local player
 * owns the clan, belongs to it or neither. Opening fills the header from the ClanData, subscribes
 * to its members-loaded signal and asks it to load member info, and a loading popup stays up until
 * that signal fires. Leaving and removing members go through the clan service and wait for the
 * service clan's members-gotten signal. _registredLisener is shared between both flows so only one
 * such subscription exists at a time. A delete, or a leave that took effect, closes the window,
 * resets the service's clan and switches to the friends screen.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows.Clan;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WindowManager = DorlaVia.View.Window.WindowManager;

namespace Assets.Scripts.Windows
{
    public class ClanInfoWindowController : WindowControllerExtended
    {
        /// <summary>
        /// The local player's relation to the shown clan, which decides which action buttons
        /// appear.
        /// </summary>
        public enum ClanMembership
        {
            Owner,
            Member,
            NonMember
        }

        [Space(10)] public ClanData Clan;

        public BadgeShow Badge;
        public TextMeshProUGUI TextClanName;
        public TextMeshProUGUI TextMembersCount;
        public Localize TextClanType;
        public TextMeshProUGUI TextRequiredTrophies;
        public TextMeshProUGUI TextClanCrowns;

        public I2TermSelector TermPrivate;
        public I2TermSelector TermPublic;

        public ClanMembersDisplayController MembersDisplayController;

        public GameObject LoadingPopup;

        public Button ButtonClose;
        public Button ButtonSettings;
        public Button ButtonLeave;
        public Button ButtonDelete;
        
        [Header("Confirmation")]
        public ConfirmationWindowSetup DeleteConfirmSetup;
        public ConfirmationWindowSetup LeaveConfirmSetup;

        /// <summary>
        /// Set by CheckMembership and read by SetButtons.
        /// </summary>
        public ClanMembership membership = ClanMembership.NonMember;
        /// <summary>
        /// True while OnLeaveGotten or OnMembersGotten is subscribed to the service clan's
        /// members-gotten signal; OnMembersLoaded also clears it.
        /// </summary>
        private bool _registredLisener;
        /// <summary>
        /// When true, every action button is hidden regardless of membership.
        /// </summary>
        private bool _showOnly;

        protected internal override void PrepareToOpenWindow(object context)
        {
            // Clears the rows of any earlier clan before the new members load.
            MembersDisplayController.HideDisplays();

            // A plain ClanData opens with actions enabled, while a ClanContexData can set
            // OnlyShow; any other context leaves the previous Clan in place. The order of calls
            // matters, because SetButtons reads the membership that CheckMembership sets.
            if (context is ClanData)
            {
                Clan = (ClanData)context;
                _showOnly = false;
                DisplayClanData();
                CheckMembership();
                SetButtons();
            }

            if (context is ClanContexData)
            {
                var clanData = (ClanContexData)context;
                Clan = clanData.Clan;
                _showOnly = clanData.OnlyShow;
                DisplayClanData();
                CheckMembership();
                SetButtons();
            }
        }

        private void DisableButtons()
        {
            if (ButtonSettings)
                ButtonSettings.gameObject.SetActive(false);
            if (ButtonLeave)
                ButtonLeave.gameObject.SetActive(false);
            if (ButtonDelete)
                ButtonDelete.gameObject.SetActive(false);
        }

        void CheckMembership()
        {
            // Owner
            if (PlayfabManager.Instance.PlayfabId == Clan.Owner)
                membership = ClanMembership.Owner;
            // Member
            else
            {
                // Ownership was tested first, so an owner who also appears in Members still counts
                // as Owner.
                foreach (var item in Clan.Members)
                {
                    if (item == PlayfabManager.Instance.PlayfabId)
                    {
                        membership = ClanMembership.Member;
                        return;
                    }
                }

                membership = ClanMembership.NonMember;
            }
        }

        private void SetButtons()
        {
            // Everything is hidden first so buttons from a previously shown clan do not remain; a
            // non-member gets no action buttons.
            DisableButtons();

            switch (membership)
            {
                case ClanMembership.Owner:
                    if (ButtonSettings)
                        ButtonSettings.gameObject.SetActive(!_showOnly);
                    if (ButtonDelete)
                        ButtonDelete.gameObject.SetActive(!_showOnly);
                    break;
                case ClanMembership.Member:
                    if (ButtonLeave)
                        ButtonLeave.gameObject.SetActive(!_showOnly);
                    break;
                case ClanMembership.NonMember:
                    break;
            }
        }

        protected internal override void ShowWindow()
        {
            base.ShowWindow();

            if (ButtonClose)
                ButtonClose.onClick.AddListener(OnCloseButtonClicked);

            if (ButtonSettings)
                ButtonSettings.onClick.AddListener(OnSettingsButtonClicked);

            if (ButtonLeave)
                ButtonLeave.onClick.AddListener(OnLeaveButtonClicked);

            if (MembersDisplayController)
                MembersDisplayController.SignalRemoveClan.AddListener(RemoveMember);

            if (ButtonDelete)
                ButtonDelete.onClick.AddListener(OnDeleteClicked);

            // Subscribed here and removed in HideWindow, where the service instance is
            // null-checked first.
            ClanPlayFab.Instance.OnMemberAddToClan.AddListener(AddPlayerToClanResponse);
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();

            if (ButtonClose)
                ButtonClose.onClick.RemoveListener(OnCloseButtonClicked);

            // Matches the subscription made in DisplayClanData.
            if (Clan != null)
                Clan.SignalOnMembersLoaded.RemoveListener(OnMembersLoaded);

            if (ButtonSettings)
                ButtonSettings.onClick.RemoveListener(OnSettingsButtonClicked);

            if (ButtonLeave)
                ButtonLeave.onClick.RemoveListener(OnLeaveButtonClicked);

            if (MembersDisplayController)
                MembersDisplayController.SignalRemoveClan.RemoveListener(RemoveMember);

            if (ButtonDelete)
                ButtonDelete.onClick.RemoveListener(OnDeleteClicked);

            if (ClanPlayFab.Instance)
                ClanPlayFab.Instance.OnMemberAddToClan.RemoveListener(AddPlayerToClanResponse);
        }

        #region Display

        void DisplayClanData()
        {
            // The popup stays up until OnMembersLoaded runs, and the listener is attached before
            // LoadClanMembersInfo requests the data.
            ShowLoadingPopup();
            Clan.SignalOnMembersLoaded.AddListener(OnMembersLoaded);

            if (Badge)
                Badge.SetupFlagFromHash(Clan.FlagData);

            if (TextClanName)
                TextClanName.text = Clan.ClanName;

            DisplayMembersCountText(TextMembersCount);

            if (TextClanType)
            {
                // TermPrivate and TermPublic are read without a null check whenever TextClanType
                // is assigned.
                if (Clan.IsPrivate)
                    TextClanType.Term = TermPrivate.Term;
                else
                    TextClanType.Term = TermPublic.Term;
            }

            if (TextRequiredTrophies)
                TextRequiredTrophies.text = Clan.CrownLimit.ToString();

            if (TextClanCrowns)
                TextClanCrowns.text = Clan.ClanCrowns.ToString();
            Clan.LoadClanMembersInfo();
        }

        void ShowLoadingPopup()
        {
            if (LoadingPopup)
            {
                LoadingPopup.SetActive(true);
            }
        }
        void HideLoadingPopup()
        {
            if (LoadingPopup)
            {
                LoadingPopup.SetActive(false);
            }
        }

        private void DisplayMembersCountText(TextMeshProUGUI text)
        {
            if (text)
                text.text = Clan.Members.Count + "/" + Clan.MaxMembers;
        }

        void OnCloseButtonClicked()
        {
            CloseWindow();
        }

        void OnSettingsButtonClicked()
        {
            WindowManager.Instance.OpenWindowOnRoot(WindowID.CreateClan, Clan, null);
        }

        void OnLeaveButtonClicked()
        {
            WindowManager.Instance.OpenWindow(WindowID.Confirmation, this, LeaveConfirmSetup, OnLeaveConfirm);
        }

        void OnLeaveGotten()
        {
            // Unsubscribes at once so this handler runs for only one members-gotten signal.
            ClanPlayFab.Instance.Clan.SignalGottenMembers.RemoveListener(OnLeaveGotten);
            _registredLisener = false;
            bool found = false;
            HideLoadingPopup();
            // If the local player is no longer in the member list, the leave took effect;
            // otherwise the window stays open with the popup hidden.
            for (int i = 0; i < Clan.Members.Count; i++)
            {
                if (Clan.Members[i] == PlayfabManager.Instance.PlayfabId)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                CloseWindow();
                // Replaces the service's clan with an empty ClanData, since the player now has
                // none.
                ClanPlayFab.Instance.Clan = new ClanData();
                Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.FRIENDS_SCREEN);
            }
        }

        void OnMembersLoaded()
        {
            HideLoadingPopup();
            MembersDisplayController.DisplayMembers(Clan);
            // Drops the listener from the service clan only when the flag is set; the listener
            // that DisplayClanData added on Clan is removed in HideWindow.
            if (_registredLisener)
            {
                _registredLisener = false;
                ClanPlayFab.Instance.Clan.SignalOnMembersLoaded.RemoveListener(OnMembersLoaded);
            }
        }

        void OnDeleteClicked()
        {
            WindowManager.Instance.OpenWindow(WindowID.Confirmation, this, DeleteConfirmSetup, OnDeleteConfirm);
        }

        void OnDeleteConfirm(WindowReturnData windowReturnData)
        {
            // Result is cast to bool, so the confirmation window must return one; only true goes
            // ahead.
            bool confirm = (bool)windowReturnData.Result;
            if (confirm)
            {
                ClanPlayFab.Instance.DeleteClan(Clan.ClanID, DeleteCallBack);
                ShowLoadingPopup();
            }
        }

        void OnLeaveConfirm(WindowReturnData windowReturnData)
        {
            bool confirm = (bool)windowReturnData.Result;
            if (confirm)
            {
                // Removes the local player, and OnLeaveGotten then checks the refreshed member
                // list.
                ClanPlayFab.Instance.RemoveClanMember(PlayfabManager.Instance.PlayfabId);
                ShowLoadingPopup();
                if (!_registredLisener)
                {
                    ClanPlayFab.Instance.Clan.SignalGottenMembers.AddListener(OnLeaveGotten);
                    _registredLisener = true;
                }
            }
        }

        private void DeleteCallBack(ExecuteCloudScriptResult obj)
        {
            HideLoadingPopup();
            CloseWindow();
            // Same exit as a leave that took effect: an empty service clan and the friends screen.
            ClanPlayFab.Instance.Clan = new ClanData();
            Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.FRIENDS_SCREEN);
        }

        void OnMembersGotten()
        {
            // Redraws the header and reloads members after a removal, then also listens on the
            // service clan for the loaded signal.
            ClanPlayFab.Instance.Clan.SignalGottenMembers.RemoveListener(OnMembersGotten);
            DisplayClanData();
            ClanPlayFab.Instance.Clan.SignalOnMembersLoaded.AddListener(OnMembersLoaded);
        }

        void RemoveMember(string ID)
        {
            ShowLoadingPopup();
            ClanPlayFab.Instance.RemoveClanMember(ID);
            // Marks the clan Dirty before waiting for the updated member list.
            Clan.Dirty = true;
            if (!_registredLisener)
            {
                ClanPlayFab.Instance.Clan.SignalGottenMembers.AddListener(OnMembersGotten);
                _registredLisener = true;
            }
        }

        void AddPlayerToClanResponse(int result)
        {
            if (result == 0)
            {
            }
        }

        #endregion Display Functions
    }
}

/*
 * Shows one pending join request, with the applicant's name, flag and crowns, and lets the viewer
 * accept it, decline it or open the applicant's profile. ClanMembersRequestDisplayController
 * creates the row and passes in the loaded profile, the GroupApplication and itself. Accept and
 * decline calls go through ClanPlayFab, and their callbacks report back to that controller, which
 * removes the application from the shared ClanData. The row destroys itself once the application
 * is settled. Both action buttons are locked while a call is in flight and are unlocked again when
 * an accept fails in a way that keeps the application.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.I2Utils;
using DorlaVia.Server.Playfab;
using I2.Loc;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.EntityModels;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Data.Multiplayer;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanMemberRequestEntryDisplay : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI TextPlayerName;
        public I2.Loc.Localize TextAcceptRank;
        public I2TermSelector TermRankLeader; //Temp Selector for Language
        public TMPro.TextMeshProUGUI TextPlayerCrownAmount;
        public Data.Multiplayer.Clan.FlagDisplayMember FlagDisplay;

        public Button Accept;
        public Button Remove;
        public Button Info;

        /// <summary>
        /// The three private fields are set together by SetData; every button handler and callback
        /// depends on them.
        /// </summary>
        private PlayerProfileModel _user;
        /// <summary>
        /// Receives the results: accepted or removed applications, and error display.
        /// </summary>
        private ClanMembersRequestDisplayController _parentController; //Main Controller for global actions
        private GroupApplication _application;

        #region Callbacks
        public void OnEnable()
        {
            if (Accept)
            {
                Accept.onClick.AddListener(AcceptMember);
            }

            if (Remove)
            {
                Remove.onClick.AddListener(DeclineMember);
            }

            if (Info)
            {
                Info.onClick.AddListener(ShowProfile);
            }
        }

        public void OnDisable()
        {
            if (Accept)
            {
                Accept.onClick.RemoveListener(AcceptMember);
            }

            if (Remove)
            {
                Remove.onClick.RemoveListener(DeclineMember);
            }

            if (Info)
            {
                Info.onClick.RemoveListener(ShowProfile);
            }
        }

        #endregion

        /// <summary>
        /// The profile comes from the controller's cache, keyed by the id taken from the
        /// application's entity lineage.
        /// </summary>
        public void SetData(PlayerProfileModel user, GroupApplication application, ClanMembersRequestDisplayController parentController)
        {
            _user = user;
            _application = application;
            _parentController = parentController;

            if (TextPlayerName)
            {
                TextPlayerName.text = user.DisplayName;
            }

            if (FlagDisplay && _user.Locations.Count >= 1)
            {
                FlagDisplay.SetFlag(_user.Locations[0].CountryCode.ToString());
            }

            // Only the "MPPoints" statistic is shown for applicants.
            foreach (var st in _user.Statistics)
            {
                if (st.Name == "MPPoints" && TextPlayerCrownAmount)
                {
                    TextPlayerCrownAmount.text = st.Value.ToString();
                }
            }
        }

        /// <summary>
        /// The accept call sends the whole application Entity. Both buttons are locked right after
        /// the call is issued and stay locked until AcceptCallBack decides whether to unlock them.
        /// </summary>
        public void AcceptMember()
        {
            ClanPlayFab.Instance.AcceptMemberRequest(_application.Entity, AcceptCallBack);

            if (Accept)
            {
                Accept.interactable = false; //Don't allow more clicks
            }

            if (Remove)
            {
                Remove.interactable = false; //Don't allow more clicks
            }
        }

        /// <summary>
        /// The decline call sends only the entity's Key. Its callback carries an EmptyResult and
        /// has no error branch, so the buttons are only unlocked by destroying the row.
        /// </summary>
        public void DeclineMember()
        {
            ClanPlayFab.Instance.DeclineMemberRequest(_application.Entity.Key, DeclineCallBack);

            if (Accept)
            {
                Accept.interactable = false;
            }

            if (Remove)
            {
                Remove.interactable = false;
            }
        }

        /// <summary>
        /// The cloud script result is parsed into a ClanErrorResponds. Code 0 means the applicant
        /// joined.
        /// </summary>
        private void AcceptCallBack(PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            ClanErrorResponds respond = ClanErrorResponds.ParseResponds(result);

            if (respond.Code == ClanErrorCode.OK)
            {
                // The controller drops the application and sets the clan's Dirty flag, then the
                // row removes itself.
                _parentController.AcceptApplications(_application, _user);

                Destroy(gameObject); //Can delete after success or limits
            }
            else
            {
                switch (respond.Code)
                {
                    case ClanErrorCode.UserAlreadyInClan:
                        // The application can no longer be accepted, so it is removed from the
                        // clan data as well as from the screen after the error is shown.
                        _parentController.RemoveApplications(_application);
                        _parentController.ShowError(respond.Code);

                        Destroy(gameObject);
                        break;
                    case ClanErrorCode.ClanFull:
                        // The application and row are kept and the buttons unlocked, so the viewer
                        // can still decline it or try again later.
                        _parentController.ShowError(respond.Code);

                        if (Accept)
                        {
                            Accept.interactable = true;
                        }

                        if (Remove)
                        {
                            Remove.interactable = true;
                        }
                        break;
                    default:
                        // Unknown codes are only logged; the application stays and the buttons are
                        // unlocked for another try.
                        Debug.LogError($"ClanErrorCode: {respond.Code} Error: {respond.Message}");
                       
                        if (Accept)
                        {
                            Accept.interactable = true;
                        }

                        if (Remove)
                        {
                            Remove.interactable = true;
                        }
                            break;
                }
            }
        }

        /// <summary>
        /// On decline the application leaves the controller's clan data first, then this row is
        /// destroyed.
        /// </summary>
        private void DeclineCallBack(PlayFab.EntityModels.EmptyResult empty)
        {
            _parentController.RemoveApplications(_application);

            Destroy(gameObject); 
        }



        #region Clan Profile Call

        /// <summary>
        /// Builds the same parameter set as the member row, so the profile window opens in the same
        /// way from either list.
        /// </summary>
        public void ShowProfile()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("ID", _user.PlayerId);
            values.Add("Name", _user.DisplayName);
            values.Add("Country", _user.Locations.Count >= 1 ? _user.Locations[0].CountryCode.ToString() : string.Empty);
            values.Add("ShowType", "ShowFromClan");

            WindowManager.Instance.OpenWindowOnRoot(WindowID.PlayerProfile, values);

        }

        #endregion
    }
}

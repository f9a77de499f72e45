/*
 * Lets the player link their PlayFab account to Facebook. The link button asks the PlayFab login
 * to link a Facebook account, and the result callback picks the localization term shown in the
 * status text. Button listeners are added in Awake and removed in OnDestroy, so both buttons must
 * be assigned before the window wakes.
 */
using Assets.Scripts.Mobile.PlayfabUtils;
using I2.Loc;
using Assets.Scripts.Utils.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.PlayfabWindows
{
    public class PlayfabLinkFacebookWindowController : BaseWindowController
    {
        [Header("Window Setting")]
        public Localize LinkStatus;
        public Button LinkButton;
        public Button UnlinkButton;

        [Header("Terms")]
        public I2TermSelector FacebookFriendsPermission;
        public I2TermSelector FacebookNotLoggedIn;
        public I2TermSelector FacebookLinked;
        public I2TermSelector FacebookNotLinked;
        public I2TermSelector PlayfabLinkError;

        internal override void Awake()
        {
            base.Awake();

            LinkButton.onClick.AddListener(OnLinkClicked);
            UnlinkButton.onClick.AddListener(OnUnlinkClicked);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            LinkButton.onClick.RemoveListener(OnLinkClicked);
            UnlinkButton.onClick.RemoveListener(OnUnlinkClicked);
        }

        private void UpdateGraphic()
        {
        }

        private void OnLinkClicked()
        {
            // The first argument is false and OnLinkResult is the callback, so the status text
            // changes only when that callback runs.
            Singleton<PlayfabManager>.Instance.PlayfabLogin.LinkToFacebookAccount(false, OnLinkResult);
        }

        private void OnUnlinkClicked()
        {
        }

        /// <summary>
        /// Only the not-logged-in and error results change the status term; the two already-linked
        /// results leave it as it is. Any value outside the listed cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void OnLinkResult(PlayfabLinkResult linkResult)
        {
            switch (linkResult)
            {
                case PlayfabLinkResult.NotLogedInLinkAccount:
                    UpdateGraphic();
                    // Copies the term string from the selector so the Localize component shows the
                    // translated message.
                    LinkStatus.Term = FacebookNotLoggedIn.Term;
                    break;
                case PlayfabLinkResult.LinkAccountAlreadyLinked:
                    break;
                case PlayfabLinkResult.PlayfabAccountAlreadyLinked:
                    break;
                case PlayfabLinkResult.Error:
                    UpdateGraphic();
                    LinkStatus.Term = PlayfabLinkError.Term;
                    break;
                case PlayfabLinkResult.SuccessfullyLinked:
                    UpdateGraphic();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("linkResult");
            }
        }
    }
}

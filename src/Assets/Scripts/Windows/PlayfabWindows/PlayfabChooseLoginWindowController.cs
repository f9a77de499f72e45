/*
 * Runs the login-method chooser window. It shows a localized notification term, given either as
 * the opening context or through DisplayNotification. It also turns the PlayfabChooseLoginEvent
 * game event into a dispatch of OnLoginMethodChosenSignal, carrying the chosen PlayfabLoginType to
 * any listeners.
 */
using I2.Loc;
using Assets.Scripts.Mobile.PlayfabUtils;
using TMPro;
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using UnityEngine;
using Assets.Scripts.Data;

namespace Assets.Scripts.Windows.PlayfabWindows
{
    /// <summary>
    /// Opening context for the window; Term is the localization term shown in the notification.
    /// </summary>
    public class PlayfabChooseLoginParams
    {
        public string Term;

        public PlayfabChooseLoginParams(string term)
        {
            Term = term;
        }
    }

    public class PlayfabChooseLoginWindowController : BaseWindowController
    {
        #region events
        /// <summary>
        /// Event ID matched in HandleGameEvent; a PlayfabLoginType param is forwarded through the
        /// signal.
        /// </summary>
        public static string PlayfabChooseLoginEvent = "PlayfabChooseLoginEvent";
        #endregion

        #region signals
        public Signal<PlayfabLoginType> OnLoginMethodChosenSignal = new Signal<PlayfabLoginType>();
        #endregion

        [Header("Window settings")]
        public Localize Notification;

        /// <summary>
        /// A non-empty term is localized through the Localize component. A null or empty term
        /// blanks the text component directly instead.
        /// </summary>
        public void DisplayNotification(string term)
        {
            if (!string.IsNullOrEmpty(term))
            {
                if (Notification != null)
                {
                    Notification.Term = term;
                }
            }
            else
            {
                if (Notification != null)
                {
                    var textComponent = Notification.GetComponent<TextMeshProUGUI>();
                    if (textComponent != null)
                    {
                        textComponent.text = string.Empty;
                    }
                }
            }
        }

        public void DisplayRawNotification(string notification)
        {
            if (Notification != null)
            {
                var textComponent = Notification.GetComponent<TextMeshProUGUI>();
                if (textComponent != null)
                {
                    textComponent.text = notification;
                }
            }
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            base.PrepareToOpenWindow(context);

            // Only a PlayfabChooseLoginParams context sets the notification; any other or null
            // context leaves it unchanged.
            if (Notification && context != null && context is PlayfabChooseLoginParams pl)
            {
                Notification.Term = pl.Term;
            }
        }

        /// <summary>
        /// The choose-login event always stops propagation, even when its param is not a
        /// PlayfabLoginType; in that case nothing is dispatched. All other events go to the base
        /// handler.
        /// </summary>
        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            if (eventID == PlayfabChooseLoginEvent)
            {
                stopPropagation = true;

                if (param is PlayfabLoginType)
                {
                    OnLoginMethodChosenSignal.Dispatch((PlayfabLoginType)param);
                }
            }
            else
            {
                base.HandleGameEvent(eventID, out stopPropagation, param);
            }
        }
    }
}

/*
 * Shows a localized network error message with an optional retry button, a quit button and, when a
 * delay is given, a seconds countdown that closes the window by itself. PrepareToOpenWindow reads
 * a NetworkErrorPopUpContext and attaches its retry action to the retry button. Clicking retry
 * removes that action, then closes the window either at once or when the context's signal fires.
 * OnWindowClosed detaches the retry action and the signal listener again.
 */
using System;
using System.Collections;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
	public class NetworkErrorPopUpController : WindowControllerExtended
	{
		[Serializable]
		public class NetworkErrorPopUpContext
		{
			public string Message;
			public UnityAction RetryAction;
			public strange.extensions.signal.impl.Signal CloseOnSignal;
            /// <summary>
            /// Seconds before the window closes by itself; zero or the default -1 means no
            /// countdown is shown.
            /// </summary>
            public int DelayToClose = -1;
		}

		public Localize Message;
		public Button RetryButton;
		public Button QuitButton;

		public TextMeshProUGUI AutoCloseMesssage;

		private UnityAction _retryAction;
		private strange.extensions.signal.impl.Signal _closeOnSignal;

		protected internal override void PrepareToOpenWindow(object context)
		{
			if (context is NetworkErrorPopUpContext)
			{
				// Drops the previous opening's retry action, so a reused popup does not run it
				// again on the next click.
				UnregisterRetryAction();
				var typedContext = (NetworkErrorPopUpContext)context;

				Message.SetTerm(typedContext.Message);
				_retryAction = typedContext.RetryAction;
				
				if (_retryAction != null)
				{
					RetryButton.gameObject.SetActive(true);
					RetryButton.onClick.AddListener(_retryAction);
				}
				else
				{
					RetryButton.gameObject.SetActive(false);
				}

                if (typedContext.DelayToClose > 0)
                {
                    StartCoroutine(AutoClose(typedContext.DelayToClose));
                    AutoCloseMesssage.gameObject.SetActive(true);
                }
                else
                {
                    AutoCloseMesssage.gameObject.SetActive(false);
                }

                _closeOnSignal = typedContext.CloseOnSignal;

			}

			// Runs for any context, moving the popup last among its siblings so it draws above
			// them.
			transform.SetAsLastSibling();
		}

        /// <summary>
        /// Shows whole seconds left, rounded up: with a delay of 5, 4.7 seconds remain at 0.3
        /// seconds in, and 5 is shown. It uses scaled Time.time.
        /// </summary>
        private IEnumerator AutoClose(int delayToClose)
        {
            var endTime = Time.time + delayToClose;
            while (Time.time < endTime)
            {
                var timeToWait = Mathf.CeilToInt(endTime - Time.time);
                AutoCloseMesssage.text = timeToWait.ToString();
                yield return null;
            }
            CloseWindow();
        }

		private void OnEnable()
		{
			RetryButton.onClick.AddListener(OnRetryClicked);
			QuitButton.onClick.AddListener(OnQuitButtonClicked);
		}

	    void OnDisable ()
	    {
		    RetryButton.onClick.RemoveListener(OnRetryClicked);
		    QuitButton.onClick.RemoveListener(OnQuitButtonClicked);
	    }
        
	    /// <summary>
	    /// Shares the retry button's click with the context's retry action added in
	    /// PrepareToOpenWindow. Hiding the button limits retry to one click per opening.
	    /// </summary>
	    private void OnRetryClicked()
	    {
		    RetryButton.onClick.RemoveListener(OnRetryClicked);
		    RetryButton.gameObject.SetActive(false);
            
		    UnregisterRetryAction();

		    //Wait for the closeonSignalEvent
		    if (_closeOnSignal != null)
		    {
			    _closeOnSignal.AddListener(CloseWindow);
		    }
		    else
		    {
			    CloseWindow();
		    }
	    }

	    protected internal override void OnWindowClosed()
	    {
		    base.OnWindowClosed();
		    
		    UnregisterRetryAction();
		    if (_closeOnSignal != null)
		    {
			    _closeOnSignal.RemoveListener(CloseWindow);
		    }
	    }

	    private void UnregisterRetryAction()
	    {
		    if (_retryAction != null)
		    {
			    RetryButton.onClick.RemoveListener(_retryAction);
			    _retryAction = null;
		    }
	    }

	    private void OnQuitButtonClicked()
	    {
		    Application.Quit();
	    }
	}
}

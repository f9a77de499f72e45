/*
 * Window controller that closes itself through the Close button, which is subscribed only while
 * enabled, and when opened with a ClanData passes it to Display to list its membership requests;
 * any other context leaves Display unchanged.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
	public class MembershipRequestsWindowsContorller : WindowControllerExtended
	{
		public Button Close;

		public ClanMembersRequestDisplayController Display;

		private void OnEnable()
		{
			if ((bool)Close)
			{
				Close.onClick.AddListener(OnCloseClick);
			}
		}

		private void OnDisable()
		{
			if ((bool)Close)
			{
				Close.onClick.RemoveListener(OnCloseClick);
			}
		}

		protected internal override void PrepareToOpenWindow(object context)
		{
			if (context is ClanData && (bool)Display)
			{
				Display.DisplayRequests(context as ClanData);
			}
		}

		private void OnCloseClick()
		{
			CloseWindow();
		}
	}
}

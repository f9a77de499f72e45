/*
 * Drives the main menu screen. When the screen gains focus it logs the view, refreshes the social
 * promo buttons and calls ShowPopupIfReady, and when that opens nothing, ShowSpecialOffersIfReady.
 * ShowPopupIfReady opens at most one window per call, in a fixed priority: unclaimed daily
 * rewards, then a queued purchase reward, then the name prompt.
 * The profile button's listener is added on show and removed on hide and on closing. The class
 * also sends special-offer events on to other screens, steps through server offers one per call,
 * and finds the chest slot holding the tutorial chest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Localization;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using I2.Loc;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.MainScreen
{
	public class MainScreenController : PuppetBaseScreenController
	{
		[Space(5f)]
		public ChestStarTimer StarChest;

		public Button PlayerProfileButton;

		public LinkedChestTimer[] ChestSlots;

		public Assets.Scripts.Windows.Tutorial.TutorialChestController ChestController;

		public Assets.Scripts.Windows.Tutorial.TutorialAlbumController AlbumController;

		public PromoButton FBPromoButton;

		public PromoButton InstagramPromoButton;

		public SpecialOfferButton SpecialOfferButton;

		private bool _bStartMatchOnOpponentLoaded;

		[SerializeField]
		private GameObject _loadingPopup;

		private float time;

		private int _currentServerOfferIndex;

		/// <summary>
		/// Threshold of multiplayer matches before the name prompt. ShowPopupIfReady uses the same
		/// value 10 directly.
		/// </summary>
		private const float MatchesPlayedUntilAskedToEnterName = 10f;

		public override void PrepareScreen(object[] list)
		{
			time = 0.1f;
		}

		protected override void ShowScreen()
		{
			base.ShowScreen();
			PlayerProfileButton.onClick.AddListener(OpenPlayerProfileWindow);
			// Runs only with exactly two multiplayer wins. The album tutorial starts only if the
			// chest tutorial returns false.
			if (GlobalData.StatsData.MatchesWonMultiplayer == 2)
			{
				bool flag = ChestController.StartChestTutorial(this) || AlbumController.StartAlbumTutorial();
			}
		}

		protected override void HideScreen()
		{
			base.HideScreen();
			if ((bool)PlayerProfileButton)
			{
				PlayerProfileButton.onClick.RemoveListener(OpenPlayerProfileWindow);
			}
		}

		public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
		{
			// Every event is reported as handled, including IDs this screen does not act on.
			stopPropagation = true;
			if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
			{
				// The event's param is cast to a string screen ID. Undefined and Main are ignored,
				// so an offer never reloads this screen.
				ScreenID screenID = ScreenUtils.ScreenIDToEnum((string)param);
				if (screenID != ScreenID.Undefined && screenID != ScreenID.Main)
				{
					Game.ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(screenID));
				}
			}
		}

		public override void OnScreenFocusChange(bool hasFocus)
		{
			base.OnScreenFocusChange(hasFocus);
			if (hasFocus)
			{
				FirebaseManager.LogNewScreen(ScreenID.Main.ToString(), FirebaseManager.PuppetScreenClass.Menu);
				if (!ShowPopupIfReady())
				{
					ShowSpecialOffersIfReady();
				}
				UpdatePromoButtons();
			}
		}

		/// <summary>
		/// Facebook is shown when it has a reward, and Instagram only when Facebook has none. If
		/// neither has a reward both are hidden. For example, Facebook false and Instagram true
		/// shows Instagram alone.
		/// </summary>
		private void UpdatePromoButtons()
		{
			if ((bool)InstagramPromoButton && (bool)FBPromoButton)
			{
				InstagramPromoButton.gameObject.SetActive(!FBPromoButton.RewardAvailable);
				FBPromoButton.gameObject.SetActive(FBPromoButton.RewardAvailable);
				if (!InstagramPromoButton.RewardAvailable && !FBPromoButton.RewardAvailable)
				{
					FBPromoButton.gameObject.SetActive(false);
					InstagramPromoButton.gameObject.SetActive(false);
				}
			}
		}

		public bool ShowPopupIfReady()
		{
			if (!GlobalData.DailyRewardsAutoOpened && Game.DailyRewardsMgr.Claimable)
			{
				// Set before opening, so later focus changes do not reopen the daily rewards
				// window.
				GlobalData.DailyRewardsAutoOpened = true;
				WindowManager.Instance.OpenWindowOnRoot(WindowID.DailyRewards);
				return true;
			}
			// These refreshes run only when daily rewards did not open. They happen even if a
			// later check opens a window.
			PlayfabManager.Instance.GetQuestboard();
			if ((bool)SpecialOfferButton)
			{
				SpecialOfferButton.AfterShowCallback();
			}
			if (StarChest != null && StarChest.PlayAnimation)
			{
				StarChest.StarsAnim();
			}
			if (PlayfabManager.Instance.PendingRewardsToDisplay.Count > 0)
			{
				// Takes one reward per call; any remaining rewards show on later focus changes.
				WindowManager.Instance.OpenWindowOnRoot(WindowID.BoughtCurrency, PlayfabManager.Instance.PendingRewardsToDisplay.Dequeue());
				return true;
			}
			// Asks for a name only after 10 multiplayer matches. It also requires that no name was
			// entered, that the prompt was never skipped, and that no ChangeName window is already
			// open.
			if (GlobalData.StatsData.MatchesPlayedMultiplayer >= MatchesPlayedUntilAskedToEnterName && !PlayfabManager.Instance.bNameEntered && GlobalData.ApplicationData.ChangeNameSkippedTimes < 1 && !Game.WindowMgr.OpenedWindows.Any((WindowDetail x) => x.WindowDefinition.ID == WindowID.ChangeName))
			{
				Game.WindowMgr.OpenWindowOnRoot(WindowID.ChangeName);
				Leaderboards.Instance.Player.UpdateFromServer();
				Leaderboards.Instance.Global.UpdateFromServer();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each passing call opens the next server offer by index. Once the index passes the list's
		/// end, no window opens. Instead it saves the current app open count and a next-show time,
		/// which blocks offers until a later app open and that time.
		/// </summary>
		private void ShowSpecialOffersIfReady()
		{
			DateTime serverOfferLastShownTime = GlobalData.ApplicationData.ServerOfferLastShownTime;
			// Offers show only while the offer timer runs, when they have not been shown this app
			// open, and when the saved show time is unset or already past.
			if (QUAROVIOTimerManager.ServerSpecialOfferTimersRef.TimerRunning && GlobalData.ApplicationData.ServerOfferLastShown < GlobalData.ApplicationData.AppOpenCount && (GlobalData.ApplicationData.ServerOfferLastShownTimeSave == null || serverOfferLastShownTime < DateTime.Now))
			{
				if (_currentServerOfferIndex >= ServerSpecialOfferManager.Instance.AvailableOffers.Count)
				{
					_currentServerOfferIndex = 0;
					GlobalData.ApplicationData.ServerOfferLastShown = GlobalData.ApplicationData.AppOpenCount;
					// Uses the smaller of the configured spacing and the time until the first
					// offer timer expires. For example, a 3600 spacing with 600 remaining sets the
					// time 600 seconds ahead.
					GlobalData.ApplicationData.ServerOfferLastShownTime = DateTime.Now.AddSeconds(Mathf.Min(GlobalData.ApplicationDataLoaded.OfferTimeSpaceShow, QUAROVIOTimerManager.ServerSpecialOfferTimersRef.GetRemainingTimeFirstExpired()));
					GlobalData.ApplicationDS.Save();
				}
				else
				{
					var availableOffer = ServerSpecialOfferManager.Instance.AvailableOffers[_currentServerOfferIndex];
					Game.WindowMgr.OpenWindowOnRoot(WindowID.ServerOffer, availableOffer);
				}
				_currentServerOfferIndex++;
			}
		}

		/// <summary>
		/// Checks the four stored chests in order and returns the ChestSlots entry at the index of
		/// the first tutorial chest. For example, if Truhla3 is the tutorial chest it returns
		/// ChestSlots[2]. Returns null when none is found. ChestSlots must follow the same order.
		/// </summary>
		public LinkedChestTimer GetTutorialChestSlot()
		{
			TruhlaSO truhlyData = GlobalData.TruhlyData;
			Truhla[] array = new Truhla[4] { truhlyData.Truhla1, truhlyData.Truhla2, truhlyData.Truhla3, truhlyData.Truhla4 };
			int num = -1;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].ChestID == ChestID.Tutorial)
				{
					num = i;
					break;
				}
			}
			if (num == -1)
			{
				return null;
			}
			return ChestSlots[num];
		}

		/// <summary>
		/// Logs the error with its stack trace, then marks every tutorial as played so none starts
		/// again.
		/// </summary>
		private void HandleException(Exception e, string type)
		{
			UnityEngine.Debug.LogError("Tutorial failed, skipping all tutorials: " + type + ": " + e.Message + Environment.NewLine + e.StackTrace);
			GlobalData.HintsData.SetAllTutorialsPlayed();
		}

		private void TutorialOpenAlbumCallback(WindowDetail wd, object context)
		{
			Game.ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
		}

		/// <summary>
		/// Sends the player's ID, name and country to the profile window as string pairs.
		/// </summary>
		private void OpenPlayerProfileWindow()
		{
			var dictionary = new Dictionary<string, string>
			{
				{ "ID", PlayfabManager.Instance.PlayfabId },
				{ "Name", PlayfabManager.Instance.PlayerName },
				{ "Country", PlayfabManager.Instance.PlayerCountry }
			};
			WindowManager.Instance.OpenWindowOnRoot(WindowID.PlayerProfile, dictionary);
		}

		public override void OnScreenClosing()
		{
			base.OnScreenClosing();
			PlayerProfileButton.onClick.RemoveListener(OpenPlayerProfileWindow);
		}
	}
}

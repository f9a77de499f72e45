/*
 * Drives a horizontally scrolling shop whose sections (chests, offers, diamonds, coins) each have
 * a tab button that lights up for the section in view. PrepareToOpenWindow records which tab to
 * open on, and OnWindowOpened selects it with scrolling. ShowWindow and HideWindow pair up every
 * listener subscription and the OfferManager.Shop registration. Tab clicks scroll the content
 * through a coroutine, while scroll events work the other way and light the tab whose section
 * reaches PageChangeDetector. The shared _activeTab and _scrollingToTab fields keep these two
 * paths apart: repeats are ignored, and detection pauses during an animated scroll.
 */
using System;
using System.Collections;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia;
using DorlaVia.ExtensionMethods;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
	public class NewShopWindowController : WindowControllerExtended
	{
		/// <summary>
		/// Undefined is the no-selection value set before each opening, so the first SelectTab is
		/// never skipped as a repeat. SelectTab throws if it is asked for Undefined.
		/// </summary>
		public enum Tab
		{
			Chests,
			Offers,
			Diamonds,
			Coins,
			Undefined
		};

		[Space(10)]
		public ScrollRect Scroller;
		public RectTransform ContentPanel;
		/// <summary>
		/// Its world position is compared with each section root, and a section within 1 unit of it
		/// becomes the active tab while the user scrolls.
		/// </summary>
		public Transform PageChangeDetector;
		[Space(5), SerializeField] public Button CloseButton;
		[SerializeField] public CustomButtonEnabler ChestTabButton;
		[SerializeField] public CustomButtonEnabler OfferTabButton;
		[SerializeField] public CustomButtonEnabler DiamondTabButton;
		[SerializeField] public CustomButtonEnabler CoinTabButton;
		/// <summary>
		/// SelectTab only ever switches this off; no section or click handler is tied to it here.
		/// </summary>
		[SerializeField] public CustomButtonEnabler ShieldTabButton;
		[SerializeField] public RectTransform ChestsRootObject;
		[SerializeField] public RectTransform OffersRootObject;
		[SerializeField] public ShopSpecialOfferDisplay SpecialOfferDisplay;
		[SerializeField] public RectTransform DiamondsRootObject;
		[SerializeField] public RectTransform CoinsRootObject;
		[SerializeField] public FreeOfferTimerController FreeOfferTimer;
		/// <summary>
		/// Set by OpenPlayerCardOffer and cleared by its close callback, so UpdateOffer can close
		/// the offer window when no card offers remain.
		/// </summary>
		public OfferPlayerWindowController playerOfferwindow;
		[Space(5), SerializeField] public Button FreeCoins;

		[Space(10)]
		public Tab DefaultTab;

		private Tab _activeTab;
		/// <summary>
		/// Chosen in PrepareToOpenWindow and applied in OnWindowOpened.
		/// </summary>
		private Tab _onOpenedScrollToTab;
		/// <summary>
		/// True while ScrollTowardsTheCard moves the content. SelectTab and OnScrollerValueChange
		/// both ignore input then, so the moving content cannot select the tabs it passes.
		/// </summary>
		private bool _scrollingToTab;

		/// <summary>
		/// Content units per second of unscaled time for the animated scroll: at 100 and 60 frames
		/// per second, each step is about 1.67 units.
		/// </summary>
		public float ScrollSpeed = 100f;
		/// <summary>
		/// With card offers present, it shows the offer tab and section and dispatches
		/// SignalOnUpdateOffers. With none, it hides them and closes any open player offer window.
		/// </summary>
		public void UpdateOffer()
		{
			if (OfferManager.Instance.cardOffers.Count > 0)
			{
				OfferManager.Instance.SignalOnUpdateOffers.Dispatch();
				if (OfferTabButton != null)
				{
					OfferTabButton.gameObject.SetActive(true);
				}
				if (OffersRootObject != null)
				{
					OffersRootObject.gameObject.SetActive(true);
				}
			}
			else
			{
				if (OfferTabButton != null)
				{
					OfferTabButton.gameObject.SetActive(false);
				}
				if (OffersRootObject != null)
				{
					OffersRootObject.gameObject.SetActive(false);
				}
				if (playerOfferwindow != null)
					playerOfferwindow.OnClose();
			}
		}
		/// <summary>
		/// Mirrors HideWindow, which removes every listener added here, so reopening the shop never
		/// stacks duplicate handlers. The shop registers itself as OfferManager.Shop only when card
		/// offers exist.
		/// </summary>
		protected internal override void ShowWindow()
		{
			base.ShowWindow();
			if (OfferManager.Instance.cardOffers != null && OfferManager.Instance.cardOffers.Count > 0)
			{
				if (OfferTabButton != null)
				{
					OfferTabButton.gameObject.SetActive(true);
				}
				if (OffersRootObject != null)
				{
					OffersRootObject.gameObject.SetActive(true);
				}

				OfferManager.Instance.Shop = this;
			}
			else
			{
				if (OfferTabButton != null)
				{
					OfferTabButton.gameObject.SetActive(false);
				}
				if (OffersRootObject != null)
				{
					OffersRootObject.gameObject.SetActive(false);
				}
			}

			Scroller.onValueChanged.AddListener(OnScrollerValueChange);

			if (CloseButton != null)
			{
				CloseButton.onClick.AddListener(OnCloseClick);
			}

			if (ChestTabButton != null)
			{
				ChestTabButton.OnClickEvent += OnChestTabClicked;
			}

			if (OfferTabButton != null)
			{
				OfferTabButton.OnClickEvent += OnOfferTabClicked;
			}

			if (DiamondTabButton != null)
			{
				DiamondTabButton.OnClickEvent += OnDiamondTabClicked;
			}

			if (CoinTabButton != null)
			{
				CoinTabButton.OnClickEvent += OnCoinTabClicked;
			}

			if (OfferManager.Instance)
			{
				OfferManager.SpecialOfferTimerRef.OnTimerExpiredSignal.AddListener(DeactivateShopPart);
			}
			
		}

		/// <summary>
		/// The offer cleanup at the end runs only when an OfferManager instance is available.
		/// </summary>
		protected internal override void HideWindow()
		{
			base.HideWindow();

			Scroller.onValueChanged.RemoveListener(OnScrollerValueChange);

			if (CloseButton != null)
			{
				CloseButton.onClick.RemoveListener(OnCloseClick);
			}

			if (ChestTabButton != null)
			{
				ChestTabButton.OnClickEvent -= OnChestTabClicked;
			}

			if (OfferTabButton != null)
			{
				OfferTabButton.OnClickEvent -= OnOfferTabClicked;
			}

			if (DiamondTabButton != null)
			{
				DiamondTabButton.OnClickEvent -= OnDiamondTabClicked;
			}

			if (CoinTabButton != null)
			{
				CoinTabButton.OnClickEvent -= OnCoinTabClicked;
			}

            if (OfferManager.Instance)
            {
                OfferManager.SpecialOfferTimerRef.OnTimerExpiredSignal.RemoveListener(DeactivateShopPart);
				OfferManager.Instance.Shop = null;
            }
		}

		protected internal override void OnWindowFocusChange(bool hasFocus)
		{
		}

		/// <summary>
		/// Claims every event, since stopPropagation is set true before any ID is checked. A single
		/// reward event resets the free offer timer. The stash select event expects param to be a
		/// boxed int, and only index 1 acts, jumping to the coins tab.
		/// </summary>
		public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
		{
			stopPropagation = true;

			if (eventID == SingleRewardWindowController.GameEventID)
			{
				FreeOfferTimer.ResetTimer();
			}
			else if (eventID == SelectShopStash.SelectEventID)
			{
				int index = ((int)param);
				if (index == 1)
				{
					SelectTab(Tab.Coins, true);
				}
			}
		}

		/// <summary>
		/// Resetting _activeTab to Undefined lets OnWindowOpened select a tab even if it matches
		/// the one active at the last close. A context that is not a Tab falls back to DefaultTab.
		/// </summary>
		protected internal override void PrepareToOpenWindow(object context)
		{
			// Reset variables
			_activeTab = Tab.Undefined;
			_scrollingToTab = false;

			// Read the context
			var scrollToTab = DefaultTab;
			if (context is Tab)
			{
				scrollToTab= (Tab)context;
			}

			_onOpenedScrollToTab = scrollToTab;
		}

		protected internal override void OnWindowOpened()
		{
			base.OnWindowOpened();
			// The scroller is on only while the window is open; OnWindowClosed switches it off
			// again.
			Scroller.enabled = true;

			SelectTab(_onOpenedScrollToTab, true);

			FirebaseManager.LogNewScreen(WindowID.Shop.ToString(), FirebaseManager.PuppetScreenClass.Menu);
		}

		protected internal override void OnWindowClosed()
		{
			base.OnWindowClosed();

			Scroller.enabled = false;
		}

		/// <summary>
		/// Opens the player offer window with index as its context and ClosePlayerOffer as the
		/// return callback. It keeps that window's controller so UpdateOffer can close it.
		/// </summary>
		public void OpenPlayerCardOffer(int index)
		{
			var window = WindowManager.Instance.OpenWindow(WindowID.OfferPlayer, GetOpenedWindowDetail(), index, ClosePlayerOffer);

			playerOfferwindow = window.WindowController as OfferPlayerWindowController;
		}

		/// <summary>
		/// A CurrencyAmount result scrolls the shop to the matching coins or diamonds section. Any
		/// other result or currency leaves the tab as it is.
		/// </summary>
		void ClosePlayerOffer(WindowReturnData windowReturnData)
		{
			var currencyAmount = windowReturnData.Result as CurrencyAmount;
			playerOfferwindow = null;
			if (currencyAmount != null)
			{
				switch (currencyAmount.ID)
				{
				case CurrencyID.Coins:
					SelectTab(Tab.Coins, true);
					break;

				case CurrencyID.Diamonds:
					SelectTab(Tab.Diamonds, true);
					break;
				}
			}
		}

		/// <summary>
		/// Ignores a repeat of the active tab and any call made during an animated scroll. With
		/// scroll true, it also starts an animated scroll to the section. With scroll false, as
		/// from OnScrollerValueChange, it only lights the chosen tab button and turns the other
		/// buttons off.
		/// </summary>
		public void SelectTab(Tab tab, bool scroll)
		{
			if (_activeTab == tab || _scrollingToTab)
			{
				return;
			}

			_activeTab = tab;

			switch (tab)
			{
				case Tab.Chests:
					if (scroll && ChestsRootObject != null)
					{
						ScrollToObject(ChestsRootObject);
					}

					if (ChestTabButton != null)
					{
						ChestTabButton.State = true;
					}

					if (DiamondTabButton != null)
					{
						DiamondTabButton.State = false;
					}
					if (OfferTabButton != null)
					{
						OfferTabButton.State = false;
					}

					if (CoinTabButton != null)
					{
						CoinTabButton.State = false;
					}

					if (ShieldTabButton != null)
					{
						ShieldTabButton.State = false;
					}

					break;

				case Tab.Offers:
					if (scroll && OffersRootObject != null)
					{
						ScrollToObject(OffersRootObject);
					}

					if (ChestTabButton != null)
					{
						ChestTabButton.State = false;
					}

					if (DiamondTabButton != null)
					{
						DiamondTabButton.State = false;
					}
					if (OfferTabButton != null)
					{
						OfferTabButton.State = true;
					}

					if (CoinTabButton != null)
					{
						CoinTabButton.State = false;
					}

					if (ShieldTabButton != null)
					{
						ShieldTabButton.State = false;
					}
					break;

				case Tab.Diamonds:
					if (scroll && DiamondsRootObject != null)
					{
						ScrollToObject(DiamondsRootObject);
					}

					if (ChestTabButton != null)
					{
						ChestTabButton.State = false;
					}

					if (DiamondTabButton != null)
					{
						DiamondTabButton.State = true;
					}
					if (OfferTabButton != null)
					{
						OfferTabButton.State = false;
					}

					if (CoinTabButton != null)
					{
						CoinTabButton.State = false;
					}

					if (ShieldTabButton != null)
					{
						ShieldTabButton.State = false;
					}

					break;

				case Tab.Coins:
					if (scroll && CoinsRootObject != null)
					{
						ScrollToObject(CoinsRootObject);
					}

					if (ChestTabButton != null)
					{
						ChestTabButton.State = false;
					}

					if (DiamondTabButton != null)
					{
						DiamondTabButton.State = false;
					}
					if (OfferTabButton != null)
					{
						OfferTabButton.State = false;
					}

					if (CoinTabButton != null)
					{
						CoinTabButton.State = true;
					}

					if (ShieldTabButton != null)
					{
						ShieldTabButton.State = false;
					}

					break;

				// Reached by Tab.Undefined.
				default:
					throw new ArgumentOutOfRangeException("tab");
			}
		}

		/// <summary>
		/// The shop closes in every case. The special offer window opens first, but only when the
		/// timer runs and an offer comes back.
		/// </summary>
		private void OnCloseClick()
		{
			//Si le timer est en train de tourner, on ferme la boutique 
			//et on ouvre la popup "SpecialOfferWindow"
			if (OfferManager.Instance.RewardTimerRunning)
			{
				var currentOffer = OfferManager.Instance.GetNewActualOffer();
				if (currentOffer != null)
				{
					WindowManager.Instance.OpenWindow(WindowID.SpecialOffer, GetOpenedWindowDetail(),
						currentOffer);
				}
			}

			CloseWindow();
		}

		/// <summary>
		/// Checks the sections in the order chests, diamonds, coins, offers and selects the first
		/// whose root lies within 1 world unit of PageChangeDetector, without scrolling. Between
		/// sections nothing changes. It is skipped during an animated scroll, so the tabs passed
		/// along the way are not lit.
		/// </summary>
		private void OnScrollerValueChange(Vector2 pos)
		{
			if (_scrollingToTab)
			{
				return;
			}

			if (Vector2.Distance(PageChangeDetector.transform.position, ChestsRootObject.position) < 1f)
            {
                SelectTab(Tab.Chests, false);
            }
            else if (Vector2.Distance(PageChangeDetector.transform.position, DiamondsRootObject.position) < 1f)
            {
                SelectTab(Tab.Diamonds, false);
            }
            else if (Vector2.Distance(PageChangeDetector.transform.position, CoinsRootObject.position) < 1f)
            {
                SelectTab(Tab.Coins, false);
           }
           else if (Vector2.Distance(PageChangeDetector.transform.position, OffersRootObject.position) < 1f)
           {
               SelectTab(Tab.Offers, false);
           }
		}

		private void OnChestTabClicked()
		{
			SelectTab(Tab.Chests, true);
		}

		private void OnOfferTabClicked()
		{
			SelectTab(Tab.Offers, true);
		}

		private void OnDiamondTabClicked()
		{
			SelectTab(Tab.Diamonds, true);
		}

		private void OnCoinTabClicked()
		{
			SelectTab(Tab.Coins, true);
		}
		/// <summary>
		/// Hides only the offer tab and section and leaves the active tab unchanged.
		/// </summary>
		private void DeactivateShopPart()
		{
			if (OfferTabButton != null)
			{
				OfferTabButton.gameObject.SetActive(false);
			}
			if (OffersRootObject != null)
			{
				OffersRootObject.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// ForceUpdateCanvases makes layout positions current before they are read. Both points are
		/// taken into the scroller's local space, and their x difference becomes the content's
		/// target x, with its current y kept: content at local x 0 and a section at local x 600
		/// give a target x of -600.
		/// </summary>
		private void ScrollToObject(RectTransform selectedObject)
		{
			Canvas.ForceUpdateCanvases();
			var contentPos = (Vector2) Scroller.transform.InverseTransformPoint(ContentPanel.position)
			                 - (Vector2) Scroller.transform.InverseTransformPoint(selectedObject.position);
			StartCoroutine(ScrollTowardsTheCard(ContentPanel.anchoredPosition.WithX(contentPos.x)));
		}

		/// <summary>
		/// First pulls an out-of-range normalized position back inside: below 0 becomes 0.1, and
		/// above 1 becomes 1. It then steps the content toward the target by ScrollSpeed times the
		/// unscaled frame time, so it still moves when the time scale is 0. It stops within 1 unit
		/// of the target, or as soon as the position leaves the range 0 to 1, and then clears
		/// _scrollingToTab.
		/// </summary>
		private IEnumerator ScrollTowardsTheCard(Vector2 to)
		{
			// Correct the normalized position loop back when it's over 1
			if (Scroller.horizontalNormalizedPosition < 0f)
			{
				Scroller.horizontalNormalizedPosition = 0.1f;
			}

			if (Scroller.horizontalNormalizedPosition > 1f)
			{
				Scroller.horizontalNormalizedPosition = 1f;
			}
			
			while (Vector2.Distance(ContentPanel.anchoredPosition, to) > 1f)
			{
				// Set only inside the loop, so a target already within 1 unit never raises the
				// flag.
				_scrollingToTab = true;
				if ((Scroller.horizontalNormalizedPosition < 0f) || (Scroller.horizontalNormalizedPosition > 1f))
				{
					break;
				}

				ContentPanel.anchoredPosition = Vector2.MoveTowards(ContentPanel.anchoredPosition, to,
					ScrollSpeed*Time.unscaledDeltaTime);
				yield return null;
			}

			_scrollingToTab = false;
		}
	}
}

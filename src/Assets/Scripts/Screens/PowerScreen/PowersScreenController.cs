using System;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.CharacterCards;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Perks.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.PowerScreen
{
	public class PowersScreenController : PuppetBaseScreenController
	{
		public PerkCardsStack CardStackPerks;

		public PerkCardsDeckController PerkCardsDeckController;

		public GameObject RootObject;

		private PerkCardController _lastClickedPerkCard;

		private PerkCardController _perkCardToChange;

		public override void InitializeScreen()
		{
			base.InitializeScreen();
			// Reserves one card for each PerkID member but one. For example, an enum with six
			// members reserves five cards.
			CardStackPerks.PrepareAttachedCardsCount(Enum.GetValues(typeof(PerkID)).Length - 1);
		}

		public override void PrepareScreen(object[] list)
		{
			base.PrepareScreen(list);
		}

		public override void OnScreenFocusChange(bool hasFocus)
		{
			base.OnScreenFocusChange(hasFocus);
			if (hasFocus)
			{
				FirebaseManager.LogNewScreen(ScreenID.Powers.ToString(), FirebaseManager.PuppetScreenClass.Menu);
			}
		}

		public override void OnScreenActiveChange(bool active)
		{
			base.OnScreenActiveChange(active);
			if (active)
			{
				OnScreenActivated();
			}
			else
			{
				OnScreenDeactivated();
			}
		}

		private void OnScreenActivated()
		{
			// These four handlers exist only while the screen is active. Deactivation removes the
			// same set, and each removal is skipped if its signal is null.
			ABaseCardData<PerkID, PerkData>.SignalNotifyChange.AddListener(RefreshScreen);
			ACardController<PerkID, PerkCard, PerkCardController>.SignalOnCardClick.AddListener(OnPerkCardClick);
			PerkCardController.SignalPerkSwap.AddListener(OnPerkCardReadyToSwap);
			PerkCardsDeckController.SignalOnTeamChanged.AddListener(OnPerkCardChanged);
			// Refreshes on activation so that changes made while the screen was inactive are
			// shown.
			RefreshScreen();
		}

		private void OnScreenDeactivated()
		{
			if (ABaseCardData<PerkID, PerkData>.SignalNotifyChange != null)
			{
				ABaseCardData<PerkID, PerkData>.SignalNotifyChange.RemoveListener(RefreshScreen);
			}
			if (ACardController<PerkID, PerkCard, PerkCardController>.SignalOnCardClick != null)
			{
				ACardController<PerkID, PerkCard, PerkCardController>.SignalOnCardClick.RemoveListener(OnPerkCardClick);
			}
			if (PerkCardController.SignalPerkSwap != null)
			{
				PerkCardController.SignalPerkSwap.RemoveListener(OnPerkCardReadyToSwap);
			}
			if ((bool)PerkCardsDeckController && PerkCardsDeckController.SignalOnTeamChanged != null)
			{
				PerkCardsDeckController.SignalOnTeamChanged.RemoveListener(OnPerkCardChanged);
			}
		}

		public override void OnScreenReady()
		{
			base.OnScreenReady();
			// The inventory listener lasts from ready until closing, so inventory reloads refresh
			// the screen even while it is inactive.
			Singleton<PlayfabManager>.Instance.SignalOnInventoryLoaded.AddListener(RefreshScreen);
		}

		public override void OnScreenClosing()
		{
			base.OnScreenClosing();
			Singleton<PlayfabManager>.Instance.SignalOnInventoryLoaded.RemoveListener(RefreshScreen);
			// Selected perks are saved to the server only here, when the screen closes.
			InventoryServer.Instance.SaveSelectedPerks();
		}

		private void RefreshScreen()
		{
			CardStackPerks.UpdateCardsState();
			PerkCardsDeckController.UpdateSlots();
			if ((bool)RootObject)
			{
				// Forces the layout to rebuild in the same frame, so sizes match the cards just
				// updated.
				LayoutRebuilder.ForceRebuildLayoutImmediate(RootObject.transform as RectTransform);
			}
		}

		private void OnPerkCardClick(PerkCardController cardController)
		{
			// Locked and non-active cards are ignored. Clicking any other card cancels a pending
			// swap and moves the highlight to that card.
			if (cardController.State != CardState.Locked && cardController.State != CardState.NonActive)
			{
				if (_perkCardToChange != null)
				{
					PerkCardsDeckController.DisableForChange();
					_perkCardToChange = null;
				}
				if (_lastClickedPerkCard != null)
				{
					_lastClickedPerkCard.RemoveHighlight();
				}
				_lastClickedPerkCard = cardController;
			}
		}

		private void OnPerkCardReadyToSwap(PerkCardController cardController)
		{
			// The swap source is the last clicked album card. Deck slots open for change only when
			// the signalling card is empty or in the team.
			_perkCardToChange = _lastClickedPerkCard;
			if (cardController.State == CardState.Empty || cardController.State == CardState.InTeam)
			{
				PerkCardsDeckController.EnableForChange();
			}
		}

		/// <summary>
		/// Relies on _perkCardToChange having been set by OnPerkCardReadyToSwap. If the chosen perk
		/// is already in the deck, the two slots trade cards. Otherwise the chosen card leaves the
		/// album and the card it displaces returns to it.
		/// </summary>
		private void OnPerkCardChanged(PerkID previousCardInSlot)
		{
			PerkID linkedCardID = _perkCardToChange.LinkedCardID;
			// The target slot is looked up before any ChangeTeamCard call, because the swap below
			// moves previousCardInSlot into another slot.
			AlbumSlot<PerkID, PerkCardController>.SlotName position = PerkCardsDeckController.GetSlotByID(previousCardInSlot).Position;
			if (PerkIDUtils.IsPerkInDeck(linkedCardID))
			{
				AlbumSlot<PerkID, PerkCardController>.SlotName linkedCardSlot = PerkCardsDeckController.GetSlotByID(linkedCardID).Position;
				PerkCardsDeckController.ChangeTeamCard(linkedCardSlot, previousCardInSlot);
			}
			else
			{
				_perkCardToChange.gameObject.SetActive(value: false);
				RenewCardInPerkAlbum(previousCardInSlot);
			}
			PerkCardsDeckController.ChangeTeamCard(position, linkedCardID);
			_perkCardToChange = null;
		}

		private void RenewCardInPerkAlbum(PerkID cardToRenew)
		{
			// ID 0 has no album card to restore.
			if (cardToRenew != 0)
			{
				PerkCardController cardControllerByID = CardStackPerks.GetCardControllerByID(cardToRenew);
				if (cardControllerByID != null)
				{
					cardControllerByID.LinkSelf();
					cardControllerByID.gameObject.SetActive(value: true);
				}
			}
		}
	}
}

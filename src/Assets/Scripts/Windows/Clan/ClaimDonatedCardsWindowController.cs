/*
 * Shows donated cards being claimed. The context names a character card and an amount, which are
 * handed to the card display. The claim button only closes the window.
 */
using System;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
	public class ClaimDonatedCardsWindowController : WindowControllerExtended
	{
		public Button ClaimButton;
		public RewardedCardController CardDisplay;

		void OnEnable()
		{
			if (ClaimButton != null)
			{
				// Claiming only closes the window; nothing here adds cards.
				ClaimButton.onClick.AddListener(CloseWindow);
			}
		}

		void OnDisable()
		{
			if (ClaimButton != null)
			{
				ClaimButton.onClick.RemoveListener(CloseWindow);
			}
		}

		protected internal override void PrepareToOpenWindow(object context)
		{
			// Any other context leaves the card display showing whatever it showed before.
			if (context is ClaimDonatedCardsContext)
			{
				ClaimDonatedCardsContext ctx = (ClaimDonatedCardsContext) context;
				if (CardDisplay != null)
				{
					CardDisplay.LinkCard(ctx.CardID);
					CardDisplay.SetNumOfRewardedCards(ctx.ClaimAmount);
					CardDisplay.SetProgressBar();
				}
			}
		}

		[System.Serializable]
		public class ClaimDonatedCardsContext
		{
			public CharacterCardID CardID;
			public int ClaimAmount;

			public ClaimDonatedCardsContext(CharacterCardID cardID, int claimAmount)
			{
				CardID = cardID;
				ClaimAmount = claimAmount;
			}
		}
	}
}

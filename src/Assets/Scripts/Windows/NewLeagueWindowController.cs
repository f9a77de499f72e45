/*
 * Fills LeagueInfoDisplay for a MultiplayerLeague passed as context, together with the character
 * cards that become available in that league's season. Any other context leaves the display
 * untouched. The close button is hooked up only while the object is enabled, and it closes the
 * window.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Leagues;
using DorlaVia;
using DorlaVia.ExtensionMethods;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
	public class NewLeagueWindowController : WindowControllerExtended
	{
		[SerializeField] public Button CloseButton;

		[SerializeField] public LeagueInfoDisplay LeagueInfoDisplay;

		private void OnEnable()
		{
			// CloseButton is optional, and an unassigned button is skipped.
			if (CloseButton)
			{
				CloseButton.onClick.AddListener(OnCloseButtonClicked);
			}
		}

		private void OnDisable()
		{
			if (CloseButton)
			{
				CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
			}
		}

		protected internal override void PrepareToOpenWindow(object context)
		{
			if (context is MultiplayerLeague)
			{
				var typedContext = (MultiplayerLeague)context;

				// Collects every definition whose AvailableFromLvl is one above the season index:
				// season index 2 gives the cards with AvailableFromLvl 3. An empty list is passed
				// on as is.
				var seasonIndex = MultiplayerLeaguesManager.Instance.GetSeasonIndex(typedContext.UniqueID.Value);
				var cardCurrency = new List<CharacterCardDefinition>();
				foreach (var definition in CharacterCardDefinition.Definitions)
				{
					if (definition.AvailableFromLvl == seasonIndex + 1)
					{
						cardCurrency.Add(definition);
					}
				}

				LeagueInfoDisplay.UpdateFromSeason(context as MultiplayerLeague, cardCurrency);
			}
		}

		private void OnCloseButtonClicked()
		{
			CloseWindow();
		}


	}
}

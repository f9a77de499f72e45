using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Leagues;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class NewLeagueWindowController : WindowControllerExtended
    {
        public Button CloseButton;
		public LeagueInfoDisplay LeagueInfoDisplay;

		/// <summary>
		/// Paired with OnDisable so that repeated enabling does not stack click handlers.
		/// </summary>
		private void OnEnable()
		{
			if (CloseButton)
				CloseButton.onClick.AddListener(OnCloseButtonClicked);
		}

		private void OnDisable()
		{
			if (CloseButton)
				CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
		}

		protected internal override void PrepareToOpenWindow(object context)
		{
            // Other context types leave the display as it was.
            if (context is MultiplayerLeague)
            {
                var league = context as MultiplayerLeague;
                var leagueIndex = MultiplayerLeaguesManager.Instance.GetSeasonIndex(league.UniqueID.Value);

                // Lists only perks unlocked exactly at this league's index, not earlier ones. The
                // list may be empty.
                var leaguePerks = new List<PerkDefinition>();
                foreach (var perk in ABaseCardDefinition<PerkID, PerkDefinition>.Definitions)
                {
                    if (perk.AvailableFromLvl == leagueIndex)
                    {
                        leaguePerks.Add(perk);
                    }
                }

                LeagueInfoDisplay.UpdateFromSeason(context as MultiplayerLeague, leaguePerks);
            }
		}
		private void OnCloseButtonClicked()
		{
			CloseWindow();
		}
	}
}

using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Hints;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.CharacterCards;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using DorlaVia.View.Behaviour;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.PowerScreen
{
	public class DeselectPowerButton : ABaseViewBehaviour
	{
		public Button DeselectButton;

		public PerkCardsDeckController PerksDeck;

		/// <summary>
		/// The listener is added on show and removed on hide, so showing the view again never
		/// stacks handlers.
		/// </summary>
		protected internal override void OnShowView(BaseParentViewBehaviour parentView)
		{
			base.OnShowView(parentView);
			if (DeselectButton != null)
			{
				DeselectButton.onClick.AddListener(OnDeselectClicked);
			}
		}

		protected internal override void OnHideView(BaseParentViewBehaviour parentView)
		{
			base.OnHideView(parentView);
			if (DeselectButton != null)
			{
				DeselectButton.onClick.RemoveListener(OnDeselectClicked);
			}
		}

		private void OnDeselectClicked()
		{
			// The highlight signal is dispatched with no card before the deck leaves change mode.
			ABaseCard<PerkID, PerkDefinition, PerkData, PerkCard>.SignalOnCardHighlightedInAlbum.Dispatch(null);
			if (PerksDeck != null)
			{
				PerksDeck.DisableForChange();
			}
		}
	}
}

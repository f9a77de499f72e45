/*
 * Holds the team's eight position slots, four main and four alternate, and refreshes or looks up
 * the cards in them. Awake gathers the Inspector slots into one array in fixed order, so index 0
 * is the attacker and index 4 the alternate attacker. OnEnable and UpdateSlots make every assigned
 * slot reload its card. Lookups by card ID return the first occupied slot holding that card.
 */
using System.Linq;
using Assets.Scripts.Graphic.Catalog;

namespace Assets.Scripts.Graphic.Team
{
    using Assets.Scripts.Graphic.LeveledCards;
    using Assets.Scripts.Objects.LeveledCards.Presets;
    using UnityEngine;

	public class TeamController : MonoBehaviour {

		public TeamSlot AttackerSlot;
		public TeamSlot MidfielderSlot;
		public TeamSlot DefenderSlot;
		public TeamSlot GoalKeeperSlot;
		public TeamSlot AltAttackerSlot;
		public TeamSlot AltMidfielderSlot;
		public TeamSlot AltDefenderSlot;
		public TeamSlot AltGoalKeeperSlot;

		protected TeamSlot[] TeamSlots;

		/// <summary>
		/// Rebuilt on every access, so callers get a snapshot of the slots occupied at that moment.
		/// </summary>
		public TeamSlot[] OccupiedSlots => TeamSlots.Where(s => s != null && s.Occupied).ToArray();

		protected virtual void Awake()
		{
			TeamSlots = new[]
			{
				AttackerSlot,
				MidfielderSlot,
				DefenderSlot,
				GoalKeeperSlot,
				AltAttackerSlot,
				AltMidfielderSlot,
				AltDefenderSlot,
				AltGoalKeeperSlot
			};
		}

		protected virtual void OnEnable()
		{
			foreach (var slot in TeamSlots)
			{
				if (slot != null)
				{
					slot.InitializeSlot();
				}
			}
		}

		public PlayerCardController GetCardFromTeam(CharacterCardID cardID)
		{
			var slot = TeamSlots.FirstOrDefault(s => s != null && s.Occupied && s.AttachedPlayerCard.LinkedCardID == cardID);
			return slot != null ? slot.AttachedPlayerCard : null;
		}
		
		/// <summary>
		/// The index follows the order set in Awake; an index outside 0 to 7 throws.
		/// </summary>
		public PlayerCardController GetCardFromTeam(int index)
		{
			return TeamSlots[index] != null ? TeamSlots[index].AttachedPlayerCard : null;
		}

		public TeamSlot GetSlotByCardID(CharacterCardID cardID)
		{
			var slot = TeamSlots.FirstOrDefault(s => s != null && s.Occupied && s.AttachedPlayerCard.LinkedCardID == cardID);
			return slot != null ? slot : null;
		}
		
		public void UpdateSlots()
		{
			foreach (var slot in TeamSlots)
			{
				if (slot != null)
				{
					slot.InitializeSlot();
				}
			}
		}
		
		/// <summary>
		/// Only the slot holding this card is reloaded; nothing happens if the card is not in the
		/// team.
		/// </summary>
		public void UpdateSlot(CharacterCardID updatedCard)
		{
			var slot = TeamSlots.FirstOrDefault(s => s != null && s.Occupied && s.AttachedPlayerCard.LinkedCardID == updatedCard);
			if (slot != null)
			{
				slot.InitializeSlot();
			}
		}
	}
}
